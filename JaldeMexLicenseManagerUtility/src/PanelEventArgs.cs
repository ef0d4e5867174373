/*
 * Event data that pairs a ButtonTag with a flag telling whether it should be enabled.
 */
using System;

namespace JaldeMex.LicenseManager.Utility
{
    public class PanelEventArgs : EventArgs
    {
        private bool enable;
        private ButtonTag buttonTag;

        /// <summary>
        /// Both values are stored as given, with no null or range checks.
        /// </summary>
        public PanelEventArgs(ButtonTag tag, bool enable)
        {
            this.buttonTag = tag;
            this.enable = enable;
        }

        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        public ButtonTag Tag
        {
            get { return buttonTag; }
            set { buttonTag = value; }
        }
    }
}
