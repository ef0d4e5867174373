/*
 * Runs license-manager session operations off the UI thread and hands the progress window back
 * when each one ends. Each Begin method stores one work method in a delegate field and starts it
 * with BeginInvoke, passing on the caller's AsyncCallback. EndLoad later ends whichever delegate
 * is stored. The work methods call into SessionData and write each result to SessionStatus, while
 * the LoadingEntertainer passes through unchanged and is returned. Each instance tracks one
 * operation at a time, since every Begin call overwrites the stored delegate.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ActBrickDotNetWrapper;

namespace JaldeMex.LicenseManager.Utility
{
    class GimickServer
    {
        /// <summary>
        /// Signature shared by every loader work method, so any of them can be started and ended
        /// through the one del field. Only CheckConnection makes use of isAppLoading; the others
        /// ignore it.
        /// </summary>
        public delegate LoadingEntertainer LicenseLoader(LoadingEntertainer entertainer, SessionData data, bool isAppLoading);

        /// <summary>
        /// Signature for ProcessLicense, which takes a transaction status handler in place of the
        /// loading flag.
        /// </summary>
        public delegate LoadingEntertainer LicenseProcessor(LoadingEntertainer entertainer, SessionData data, ActTransactionStatusHandler callback);

        /// <summary>
        /// Delegate begun by the latest loader call. It is null after BeginProcessing, which tells
        /// EndLoad to use pdel instead.
        /// </summary>
        LicenseLoader del;

        LicenseProcessor pdel;

        /// <summary>
        /// Reloads licenses into the session and records the outcome. With no session it only waits
        /// 100 ms, so the callback still arrives after a short pause.
        /// </summary>
        public LoadingEntertainer LoadLicenses(LoadingEntertainer entertainer, SessionData data, bool isAppLoading)
        {
            if (data != null)
            {
                data.SessionStatus = data.ReloadLicenses();
            }
            else
            {
                Thread.Sleep(100);
            }
            return entertainer;
        }

        /// <summary>
        /// Follows the same pattern as LoadLicenses, but refreshes offline licenses from the server
        /// and port already chosen in the session.
        /// </summary>
        public LoadingEntertainer LoadServerLicenses(LoadingEntertainer entertainer, SessionData data, bool isAppLoading)
        {
            if (data != null)
            {
                data.SessionStatus = data.RefreshOfflineLicenses(data.SelectedServer, data.SelectedPort);
            }
            else
            {
                Thread.Sleep(100);
            }
            return entertainer;
        }
        /// <summary>
        /// Blocks its worker thread for 10 seconds and returns without touching the session.
        /// </summary>
        LoadingEntertainer RestartService(LoadingEntertainer entertainer, SessionData data, bool isAppLoading)
        {
            Thread.Sleep(TimeSpan.FromMilliseconds(10000.0));
            return entertainer;
        }

        /// <summary>
        /// Reads the option file from the selected server; the session is passed both as the target
        /// and as the argument.
        /// </summary>
        public LoadingEntertainer ReadOptionFileContent(LoadingEntertainer entertainer, SessionData data, bool isAppLoading)
        {
            if (data != null)
            {
                data.SessionStatus = data.ReadOptionFileFromServer(data.SelectedServer, data);
            }
            else
            {
                Thread.Sleep(100);
            }
            return entertainer;
        }
        /// <summary>
        /// Passes isAppLoading through; GimickWorker sets it to true only for
        /// ProgressType.ConnectingOnLoad.
        /// </summary>
        public LoadingEntertainer CheckConnection(LoadingEntertainer entertainer, SessionData data, bool isAppLoading)
        {
            if (data != null)
            {
                data.SessionStatus = data.CheckInternetConnection(isAppLoading);
            }
            else
            {
                Thread.Sleep(100);
            }
            return entertainer;
        }
        public LoadingEntertainer DelayVendorDaemonReRead(LoadingEntertainer entertainer, SessionData data, bool isAppLoading)
        {
            if (data != null)
            {
                // Keeps calling the delay until the vendor daemon log shows a reread no earlier
                // than LastTSChangeTime, or until TotalWaitTime reaches 30000. The log is read
                // again before each pass, and SessionStatus holds the result of the last delay.
                while (data.LastTSChangeTime > UtilityFunctions.ReadVendorDaemonLogForLastReread() && data.TotalWaitTime < 30000)
                {
                    data.SessionStatus = data.DelayVendorDaemonReread();
                }
            }
            else
            {
                Thread.Sleep(100);
            }
            return entertainer;
        }

        public LoadingEntertainer ProcessLicense(LoadingEntertainer entertainer, SessionData data, ActTransactionStatusHandler callback)
        {
            if (data != null)
            {
                // Only the four listed tasks prepare a request. For any other Task, SessionStatus
                // keeps its earlier value, and that value alone decides whether the send step
                // runs.
                if (data.Task == UtilityTask.Activate)
                {
                    data.SessionStatus = data.PrepareActivationRequest();
                }
                else if (data.Task == UtilityTask.Return)
                {
                    // Return switches the label to processing before preparing its request, and
                    // the send step sets the same text again.
                    entertainer.SetGimmickText(ProgressType.Processing);
                    data.SessionStatus = data.PrepareReturnRequest();
                }
                else if (data.Task == UtilityTask.Repair)
                {
                    data.SessionStatus = data.PrepareRepairRequest();
                }
                else if (data.Task == UtilityTask.Update)
                {
                    data.SessionStatus = data.PrepareUpdateRequest();
                }

                // A failed prepare skips sending and leaves its error in SessionStatus. For
                // example, Activate with a prepare result of Success goes on to send, while any
                // other state ends here.
                if (data.SessionStatus == ErrorState.Success)
                {
                    entertainer.SetGimmickText(ProgressType.Processing);
                    data.SessionStatus = data.SendAndProcessRequest(callback);
                }
            }
            else
            {
                Thread.Sleep(100);
            }
            return entertainer;
        }

        /// <summary>
        /// Starts LoadLicenses on a thread-pool thread with isAppLoading false; the returned handle
        /// is later passed to EndLoad.
        /// </summary>
        public IAsyncResult BeginLoad(LoadingEntertainer entertainer, SessionData data, AsyncCallback asyncCallback)
        {
            del = LoadLicenses;
            IAsyncResult result = del.BeginInvoke(entertainer, data, false, asyncCallback, null);
            return result;
        }
        public IAsyncResult BeginLoadHybridLicenses(LoadingEntertainer entertainer, SessionData data, AsyncCallback asyncCallback)
        {
            del = LoadServerLicenses;
            IAsyncResult result = del.BeginInvoke(entertainer, data, false, asyncCallback, null);
            return result;
        }
        public IAsyncResult BeginRestartingService(LoadingEntertainer entertainer, SessionData data, AsyncCallback asyncCallback)
        {
            del = RestartService;
            IAsyncResult result = del.BeginInvoke(entertainer, data, false, asyncCallback, null);
            return result;
        }
        public IAsyncResult BeginReadoptionFile(LoadingEntertainer entertainer, SessionData data, AsyncCallback asyncCallback)
        {
            del = ReadOptionFileContent;
            IAsyncResult result = del.BeginInvoke(entertainer, data, false, asyncCallback, null);
            return result;
        }
        public IAsyncResult BeginCheckConnection(LoadingEntertainer entertainer, SessionData data, bool isAppLoading, AsyncCallback asyncCallback)
        {
            del = CheckConnection;
            IAsyncResult result = del.BeginInvoke(entertainer, data, isAppLoading, asyncCallback, null);
            return result;
        }
        public IAsyncResult BeginDelayVendorDaemonReread(LoadingEntertainer entertainer, SessionData data, AsyncCallback asyncCallback)
        {
            del = DelayVendorDaemonReRead;
            IAsyncResult result = del.BeginInvoke(entertainer, data, false, asyncCallback, null);
            return result;
        }

        /// <summary>
        /// Uses del when the last call began a loader and pdel when it began processing.
        /// EndInvoke rethrows any exception raised by the work method.
        /// </summary>
        public LoadingEntertainer EndLoad(IAsyncResult asyncResult)
        {
            if (del != null)
            {
                return del.EndInvoke(asyncResult);
            }
            else
            {
                return pdel.EndInvoke(asyncResult);
            }
        }

        public IAsyncResult BeginProcessing(LoadingEntertainer entertainer, SessionData data, ActTransactionStatusHandler callback, AsyncCallback asyncCallback)
        {
            pdel = ProcessLicense;
            // Clearing del is what makes EndLoad choose pdel for this operation.
            del = null;
            IAsyncResult result = pdel.BeginInvoke(entertainer, data, callback, asyncCallback, null);
            return result;
        }
    }
}
