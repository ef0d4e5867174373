using System;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// A step of the wizard. The wizard listens to its button events.
    /// </summary>
    internal class BasePanel : UserControl
    {
        /// <summary>
        /// Asks the wizard to enable or disable a button.
        /// </summary>
        public event EventHandler<PanelEventArgs> EnableButton;

        /// <summary>
        /// Asks the wizard to show or hide a button.
        /// </summary>
        public event EventHandler<PanelEventArgs> ShowButton;

        public virtual string DialogHeader
        {
            get { return string.Empty; }
        }

        public virtual string DialogSubCaption
        {
            get { return string.Empty; }
        }

        public virtual ErrorState Show(SessionData data)
        {
            return ErrorState.Success;
        }

        public virtual ErrorState UpdateSession(SessionData data)
        {
            return ErrorState.Success;
        }

        public virtual ErrorState ValidateInput()
        {
            return ErrorState.Success;
        }

        internal void RaiseEnableEvent(bool enable)
        {
            EnableButton?.Invoke(this, new PanelEventArgs(ButtonTag.Next, enable));
        }

        internal void RaiseEnableCancelEvent(bool enable)
        {
            EnableButton?.Invoke(this, new PanelEventArgs(ButtonTag.Cancel, enable));
        }

        internal void RaiseEnableHelpEvent(bool enable)
        {
            EnableButton?.Invoke(this, new PanelEventArgs(ButtonTag.Help, enable));
        }

        internal void RaiseShowEvent(ButtonTag tag, bool show)
        {
            ShowButton?.Invoke(this, new PanelEventArgs(tag, show));
        }
    }

    /// <summary>
    /// A step that runs work of its own once its handle exists.
    /// </summary>
    internal interface IPanelProcess
    {
        event EventHandler<PanelEventArgs> ProcessFinished;

        bool PanelCreated { get; }

        void StartProcess();

        void StopProcess();
    }

    /// <summary>
    /// A step whose text can be printed.
    /// </summary>
    internal interface IPrintPanel
    {
        void DoPrint();
    }
}
