/*
 * Provides a shared panel base for finishing short-code license transactions: activate, return,
 * repair and update. Show must run first, because it stores the SessionData and picks the license
 * being worked on. DialogHeader, StartProcess and ValidateActivationInput all read that stored
 * session. Callers set workType through UpdateWorkType before StartProcess requests a short code.
 * After the user enters a response in TxtContent, ValidateActivationInput completes the
 * transaction and updates PhoneActivationMemory. UpdateActivation rewrites the license fields and
 * appends a line to the session's FinishedProducts summary. RaiseFinishedEvent reports the outcome
 * to subscribers of ProcessFinished.
 */
using ActBrickDotNetWrapper;
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.Globalization;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    internal class PanelCommon : BasePanel, IPanelProcess
    {
        #region Constructors

        public PanelCommon()
            : base()
        {

        }
        #endregion
        
        #region Public Properties

        /// <summary>
        /// Becomes true once the window handle exists, as set in OnHandleCreated. It never returns
        /// to false.
        /// </summary>
        public bool PanelCreated
        {
            get
            {
                return panelCreated;
            }
        }

        #region IPanelProcess

        /// <summary>
        /// The IPanelProcess state. ActivationMode is copied into the product's Method by
        /// UpdateActivation, and TxtContent is the short-code response passed to
        /// CompleteShortCodeTransaction.
        /// </summary>
        public ActivationMethod ActivationMode { get; set; }
        public string TxtContent { get; set; }
        public bool TxtIsEnabled { get; set; }

        #endregion

        #endregion

        #region Private Internal Functions

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            panelCreated = true;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// The session reference stored here is used by every later member. On the Complete dialog
        /// the panel works on the selected product, defaulting to Products[0], which requires at
        /// least one product. On any other dialog it works on the selected update. It always
        /// returns Success.
        /// </summary>
        public override ErrorState Show(SessionData data)
        {
            // First, save the session data reference.
            this.session = data;
            base.Show();
            this.BringToFront();
            this.Dock = DockStyle.Fill;
            this.Visible = true;

            if (data.CurrentDialogId == DialogId.Complete)
            {
                if (session.SelectedProduct == null)
                    session.SelectedProduct = session.Products[0];

                workItem = session.SelectedProduct;
            }
            else
            {
                workItem = session.SelectedUpdate;
            }

            return ErrorState.Success;
        }

        /// <summary>
        /// Activate, Return and Repair each have their own caption. Any other task, such as Update,
        /// picks its caption by whether the current dialog is Complete. This getter reads the
        /// session stored by Show.
        /// </summary>
        public override string DialogHeader
        {
            get
            {
                string displayMessage = "";
                if (session.Task == UtilityTask.Activate)
                {
                    displayMessage = Resources.DialogCaptionCompleteActivate;
                }
                else if (session.Task == UtilityTask.Return)
                {
                    displayMessage = Resources.DialogCaptionCompleteReturn;
                }
                else if (session.Task == UtilityTask.Repair)
                {
                    displayMessage = Resources.DialogCaptionCompleteRepair;
                }
                else
                {                    
                    if (session.CurrentDialogId == DialogId.Complete)
                    {
                        displayMessage = Resources.DialogCaptionCompleteUpdateReturn;
                    }
                    else
                    {
                        displayMessage = Resources.DialogCaptionCompleteUpdateByShortcode;
                    }
                }

                return displayMessage;
            }
        }

        /// <summary>
        /// Set by Show. It is null until Show has run.
        /// </summary>
        internal SessionData session;
        internal bool panelCreated;
        /// <summary>
        /// Chosen by Show and passed to CreateShortCodeRequest. It is also added to the session's
        /// pending-request list.
        /// </summary>
        internal LicenseData workItem;
        /// <summary>
        /// Set by UpdateWorkType, and overwritten in StartProcess with the pending request type on
        /// failure. It keeps its default value until one of these runs.
        /// </summary>
        internal EnumShortCodeActionType workType;

        /// <summary>
        /// Event to notify when the license processing is complete
        /// It has the button which was clicked to initiate the panel action and the success status
        /// </summary>
        public event EventHandler<PanelEventArgs> ProcessFinished;

        /// <summary>
        /// This function is to Enable the Back button
        /// </summary>
        /// <param name="data"></param>
        internal void UpdateStatusBackButton(SessionData data)
        {
            // RaiseShowEvent for the Back button is called with false only on the CompleteUpdate
            // dialog. RaiseEnableEvent(false) runs on every dialog.
            if (data.CurrentDialogId == DialogId.CompleteUpdate)
            {
                RaiseShowEvent(ButtonTag.Back, false);
            }

            RaiseEnableEvent(false);
        }

        /// <summary>
        /// This function is to Update workType based on Session Task Type 
        /// </summary>
        /// <param name="data"></param>
        internal EnumShortCodeActionType UpdateWorkType(SessionData data)
        {
            // Return and Update both use a return request, and Repair uses an exchange. For
            // Activate, or any other task, workType is left unchanged and its current value is
            // returned.
            if ((data.Task == UtilityTask.Return) || (data.Task == UtilityTask.Update))
            {
                workType = ActBrickDotNetWrapper.EnumShortCodeActionType.ActionTypeLicenseReturn;
            }
            else if (data.Task == UtilityTask.Repair)
            {
                workType = ActBrickDotNetWrapper.EnumShortCodeActionType.ActionTypeLicenseExchange;
            }

            return workType;
        }

        /// <summary>
        /// Call this only after Show and UpdateWorkType, because it uses the stored session,
        /// workItem and workType.
        /// </summary>
        public virtual void StartProcess()
        {
            TxtIsEnabled = true;
            // Pending UI messages are processed so the enabled text state is drawn before the
            // blocking short-code request runs.
            Application.DoEvents();

            //Cursor Reset is not working.So wrote the below logic
            this.ParentForm.Cursor = Cursors.WaitCursor;
            ErrorState result = session.CreateShortCodeRequest(workItem, workType);
            this.ParentForm.Cursor = Cursors.Default;

            // On failure, the default message is the session's StatusMessage, read before
            // GetPendingRequest runs. If a return or exchange request is still pending for this
            // license, that request's message replaces it.
            if (result != ErrorState.Success)
            {
                // SessionData state was not valid to handle the return request.
                String message = session.StatusMessage;
                String pendingShortCode = string.Empty;
                workType = session.GetPendingRequest(workItem, ref pendingShortCode);

                // A short code that already exists on the license is kept. The pending short code
                // is used only to fill an empty one.
                if (string.IsNullOrEmpty(workItem.ShortCode))
                    workItem.ShortCode = pendingShortCode;

                if (workType == ActBrickDotNetWrapper.EnumShortCodeActionType.ActionTypeLicenseReturn)
                {
                    message = ErrorMessage.PendingReturn;
                }
                else if (workType == ActBrickDotNetWrapper.EnumShortCodeActionType.ActionTypeLicenseExchange)
                {
                    message = ErrorMessage.PendingRepair;
                }

                JaldeMex.LicenseManager.Utility.UtilityMessage.Show(this, message,
                                          MessageBoxIcon.Error);
                // The session state is cleared after the error is shown. The text entry stays
                // enabled only if the license now has a short code to work with.
                session.ClearSessionState();

                if (string.IsNullOrEmpty(workItem.ShortCode))
                {
                    TxtIsEnabled = false;
                }
                else
                {
                    TxtIsEnabled = true;
                }
            }
            else
            {
                // The Contains check stops a license from being listed twice when StartProcess
                // runs again for it.
                if (!session.LicenseWithPendingRequest.Contains(workItem))
                    session.LicenseWithPendingRequest.Add(workItem);               
            }
        }

        public virtual void StopProcess()
        {

        }

        /// <summary>
        /// If no product is selected, nothing changes, yet Success is still returned, as it is on
        /// every path.
        /// </summary>
        internal ErrorState UpdateActivation(SessionData data)
        {
            if (data.SelectedProduct != null)
            {
                LicenseData updatedProductDetail = null;

                // An update finished on the CompleteUpdate dialog changes the update license
                // rather than the product. It adds one "product → update" line built from
                // FormatUpdatedProducts.
                if ((data.Task == UtilityTask.Update) && (data.CurrentDialogId == DialogId.CompleteUpdate))
                {
                    data.SelectedUpdate.FulfillmentType = FulfillmentType.ShortCode;
                    data.SelectedUpdate.Status = LicenseState.Enabled;
                    data.SelectedUpdate.PartNumber = "";
                    data.SelectedUpdate.ActivationId = "";

                    updatedProductDetail = data.SelectedProduct;

                    // An empty summary is replaced by the line. Otherwise the line is appended
                    // only when the same text is not already present, so repeating the call for
                    // the same pair adds nothing.
                    if (data.FinishedProducts.Length == 0)
                        data.FinishedProducts =
                            string.Format(CultureInfo.InvariantCulture, Resources.FormatUpdatedProducts + Environment.NewLine,
                                          updatedProductDetail.ProductName, updatedProductDetail.ProductVersion, 
                                          data.SelectedUpdate.ProductName, data.SelectedUpdate.ProductVersion);
                    else
                    {
                        string resultProduct =
                            string.Format(CultureInfo.InvariantCulture, Resources.FormatUpdatedProducts + Environment.NewLine,
                                          updatedProductDetail.ProductName, updatedProductDetail.ProductVersion,
                                          data.SelectedUpdate.ProductName, data.SelectedUpdate.ProductVersion);
                        if (!(data.FinishedProducts.Contains(resultProduct)))
                        {
                            data.FinishedProducts = data.FinishedProducts + resultProduct;
                        }
                    }
                }
                else
                {
                    data.SelectedProduct.FulfillmentType = FulfillmentType.ShortCode;
                    data.SelectedProduct.Method = ActivationMode;

                    // Activate and Repair enable the product and Return disables it. Any other
                    // task, such as Update on another dialog, sets the status to Undefined.
                    if (data.Task == UtilityTask.Activate || data.Task == UtilityTask.Repair)
                    {
                        data.SelectedProduct.Status = LicenseState.Enabled;
                    }
                    else if (data.Task == UtilityTask.Return)
                    {
                        data.SelectedProduct.Status = LicenseState.Disabled;
                    }
                    else
                    {
                        data.SelectedProduct.Status = LicenseState.Undefined;
                    }

                    data.SelectedProduct.PartNumber = "";
                    data.SelectedProduct.ActivationId = "";

                    // Update skips the summary here. Its line is written only on the
                    // CompleteUpdate path above.
                    if (data.Task != UtilityTask.Update)
                    {
                        if (data.FinishedProducts.Length == 0)
                        {
                            // An ExpirationType of "permanent", in any case, uses the
                            // name-and-version format. Any other value is passed as a third
                            // argument to the format that includes days.
                            if (data.SelectedProduct.ExpirationType.Equals("permanent", StringComparison.OrdinalIgnoreCase))
                                data.FinishedProducts =
                                    string.Format(CultureInfo.InvariantCulture, Resources.FormatProductNameVersion + Environment.NewLine,
                                                  data.SelectedProduct.ProductName, data.SelectedProduct.ProductVersion);
                            else
                                data.FinishedProducts =
                                    string.Format(CultureInfo.InvariantCulture, Resources.FormatProductNameVersionDays + Environment.NewLine,
                                                  data.SelectedProduct.ProductName, data.SelectedProduct.ProductVersion, data.SelectedProduct.ExpirationType);
                        }
                        else
                        {
                            string resultProduct = "";

                            if (data.SelectedProduct.ExpirationType.Equals("permanent", StringComparison.OrdinalIgnoreCase))
                                resultProduct =
                                    string.Format(CultureInfo.InvariantCulture, Resources.FormatProductNameVersion + Environment.NewLine,
                                                  data.SelectedProduct.ProductName, data.SelectedProduct.ProductVersion);

                            else
                                resultProduct =
                                    string.Format(CultureInfo.InvariantCulture, Resources.FormatProductNameVersionDays + Environment.NewLine,
                                                  data.SelectedProduct.ProductName, data.SelectedProduct.ProductVersion, data.SelectedProduct.ExpirationType);

                            // Same duplicate guard as above: a product whose line is already in
                            // the summary is not appended again.
                            if (!(data.FinishedProducts.Contains(resultProduct)))
                            {
                                data.FinishedProducts = data.FinishedProducts + resultProduct;
                            }
                        }
                    }
                }
            }
            return ErrorState.Success;
        }

        /// <summary>
        /// This is the helper function to fire the 'ProcessFinished' event with current panel details
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="value"></param>
        internal void RaiseFinishedEvent(ButtonTag tag, bool value)
        {
            // The event is raised only when a handler is attached and the first handler in the
            // invocation list has a target object. If the first handler is a static method, no
            // subscriber is notified.
            if (ProcessFinished != null)
            {
                Delegate[] delegates = ProcessFinished.GetInvocationList();
                if (delegates != null)
                {
                    if (delegates[0].Target != null)
                    {
                        ProcessFinished(this, new PanelEventArgs(tag, value));
                    }
                }
            }
        }

        /// <summary>
        /// This function is to Validate the Input provided by the user (ShortCodeResponse)
        /// </summary>
        /// <returns>Error state value depending up on the Valid or Invlaid Input</returns>
        internal ErrorState ValidateActivationInput()
        {
            // TxtContent must hold the user's response before this runs. On failure, the session's
            // message is shown, the session state is cleared and the failing state is returned
            // without touching PhoneActivationMemory.
            ErrorState state = session.CompleteShortCodeTransaction(TxtContent);

            if (state != ErrorState.Success)
            {
                JaldeMex.LicenseManager.Utility.UtilityMessage.Show(this, session.StatusMessage,
                                              MessageBoxIcon.Hand);
                // SessionData state was not valid to handle the return request.
                session.ClearSessionState();
                return (state);
            }

            // Activation, and any update step outside the Complete dialog, records what was
            // activated. Activate records the selected product and Update records the selected
            // update, along with the current Windows account and the session's mail address, and
            // the list is saved right away.
            if (session.Task == UtilityTask.Activate ||
                (session.Task == UtilityTask.Update && session.CurrentDialogId != DialogId.Complete))
            {
                // Add this activation to the PhoneActivationMemory list.
                PhoneActivationInfo activation = new PhoneActivationInfo();
                LicenseData activationLicense = session.Task == UtilityTask.Activate ? session.SelectedProduct : session.SelectedUpdate;

                activation.ProductName = activationLicense.ProductName;
                activation.ProductVersion = activationLicense.ProductVersion;
                activation.FulfillmentId = activationLicense.FulfillmentId;
                activation.ActivationId = activationLicense.ActivationId;
                activation.ActivationDate = DateTime.Now;
                activation.UserName = WindowsIdentity.GetCurrent().Name;
                activation.EmailAddress = session.MailAddressUser;
                PhoneActivationMemory.Add(activation);
                PhoneActivationMemory.SaveList();
                return (state);
            }

            // Return, and an update on the Complete dialog, removes the selected product's entry
            // by fulfillment id and saves the list. Repair changes neither list.
            if (session.Task == UtilityTask.Return ||
                (session.Task == UtilityTask.Update && session.CurrentDialogId == DialogId.Complete))
            {
                PhoneActivationMemory.DeleteInfo(session.SelectedProduct.FulfillmentId);
                PhoneActivationMemory.SaveList();
            }

            return (state);

        }
        #endregion        
    }
}
