/*
 * Shows an RTF instruction page for sending a license request through a web portal, filling in the
 * request file path and portal address, and opens the portal in a browser when a link in the text
 * is clicked. Show must run before any link click, because it stores the session that the click
 * handler reads.
 */
using System;
using System.Windows.Forms;
using ActBrickDotNetWrapper;

namespace JaldeMex.LicenseManager.Utility
{
    internal partial class PanelInstructPortal : BasePanel, IPrintPanel
    {
        private SessionData session;
        public PanelInstructPortal()
        {
            this.InitializeComponent();
        }

        private void rtb_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            if (e.LinkText.Length > 0)
            {
                string page = session.GetWebPortalWithEnumeration(default(EnumSwLicUriType));
                // The session language is passed to the portal as a two-letter query parameter.
                page += "?lang=" + UtilityFunctions.GetTwoLetterEquivalentLanguageString(session.Language);
                session.SessionStatus = UtilityMail.ShowWebsite(page);
                // On failure the status message is shown and the session state is cleared.
                if (session.SessionStatus!=ErrorState.Success)
                {
                    UtilityMessage.Show(this, session.StatusMessage, MessageBoxIcon.Stop);
                    session.ClearSessionState();
                }
            }
        }

        public override string DialogHeader { get { return Properties.Resources.DialogCaptionInstructOther; } }

        public override ErrorState Show(SessionData data)
        {
            session = data;
            rtb.ReadOnly = false;
            // RTF treats a backslash as a control-word start, so "C:\req" becomes "C:\\req" to
            // display literally.
            String requestFile = data.RequestFile.Replace("\\","\\\\");
            rtb.Rtf = Settings.Tool.GetRTFFile("InstructionWeboPC.rtf");
            rtb.Rtf = rtb.Rtf.Replace("XXX", requestFile);
            rtb.Rtf = rtb.Rtf.Replace("WebPortal", session.GetWebPortalWithEnumeration(default(EnumSwLicUriType)));
            rtb.ReadOnly = true;

            Dock = DockStyle.Fill;
            BringToFront();
            Visible = true;
            RaiseEnableEvent(true);

            return ErrorState.Success;
        }

        public void DoPrint()
        {
            UtilityFunctions.DoPrint(rtb);
        }

    }
}
