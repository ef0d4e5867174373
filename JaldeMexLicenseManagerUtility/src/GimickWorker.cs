/*
 * Starts the background operation that matches a progress type and closes the progress window when
 * that operation ends. StartWork stores the window and the session so that FinishedWork, called
 * later by the async machinery, can reach them. It then passes FinishedWork as the callback to one
 * GimickServer Begin method. Any progress type not listed falls through to a plain license load.
 */
using System;
using ActBrickDotNetWrapper;

namespace JaldeMex.LicenseManager.Utility
{
    class GimickWorker
    {
        /// <summary>
        /// Each worker has its own server, so the delegate stored there belongs only to this
        /// worker's single operation.
        /// </summary>
        GimickServer serverObject = new GimickServer();
        LoadingEntertainer entertainer;
        SessionData data;

        public void StartWork(LoadingEntertainer entertainer, SessionData data, ActTransactionStatusHandler callback, ProgressType pType)
        {
            this.entertainer = entertainer;
            this.data = data;
            AsyncCallback callbackMethod = new AsyncCallback(FinishedWork);
            if (pType == ProgressType.Connecting)
            {
                // Connecting and ConnectingOnLoad differ only in the isAppLoading flag passed to
                // the connection check.
                serverObject.BeginCheckConnection(entertainer, data, false, callbackMethod);
            }
            else if (pType == ProgressType.ConnectingOnLoad)
            {
                serverObject.BeginCheckConnection(entertainer, data, true, callbackMethod);
            }
            else if (pType == ProgressType.Delaying)
            {
                serverObject.BeginDelayVendorDaemonReread(entertainer, data, callbackMethod);
            }
            else if (pType == ProgressType.Processing)
            {
                serverObject.BeginProcessing(entertainer, data, callback, callbackMethod);
            }
            else if (pType == ProgressType.RestartingService)
            {
                serverObject.BeginRestartingService(entertainer, data, callbackMethod);
            }
            else if (pType == ProgressType.ServerLicenses)
            {
                serverObject.BeginLoadHybridLicenses(entertainer, data, callbackMethod);
            }
            else if(pType == ProgressType.ReadingOptionFile)
            {
                serverObject.BeginReadoptionFile(entertainer, data, callbackMethod);
            }
            else
            {
                // Any other progress type loads licenses.
                serverObject.BeginLoad(entertainer, data, callbackMethod);
            }
        }

        /// <summary>
        /// Runs on the thread-pool thread that did the work. If the work threw, EndLoad rethrows it;
        /// the session then gets Invalid and the window is closed all the same.
        /// </summary>
        public void FinishedWork(IAsyncResult asyncResult)
        {
            try
            {
                serverObject.EndLoad(asyncResult);
            }
            catch (Exception)
            {
                data.SessionStatus = ErrorState.Invalid;
            }
            entertainer.Finished();
        }

    }
}
