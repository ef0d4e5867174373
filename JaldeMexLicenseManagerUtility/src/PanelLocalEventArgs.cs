/*
 * Event data carrying either a status message or a UtilityTask, chosen by the constructor used;
 * both stay settable afterwards.
 */
using System;

namespace JaldeMex.LicenseManager.Utility
{
    public class PanelLocalEventArgs : EventArgs
    {
        private string statusText;
        /// <summary>
        /// Defaults to None, so args built from text report no task.
        /// </summary>
        private UtilityTask eventTask = UtilityTask.None;
        public PanelLocalEventArgs(string text)
        {
            this.statusText = text;
        }
        /// <summary>
        /// StatusText stays null here.
        /// </summary>
        public PanelLocalEventArgs(UtilityTask task)
        {
            this.eventTask = task;
        }
        public string StatusText
        {
            get { return statusText; }
            set { statusText = value; }
        }
        public UtilityTask Task
        {
            get { return this.eventTask; }
            set { this.eventTask = value; }
        }
    }
}
