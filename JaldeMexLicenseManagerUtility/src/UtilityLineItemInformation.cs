/*
 * Asks a remote line-item service about a set of activation IDs and appends each item reported
 * with an unknown owner and printed delivery to the session's unregistered licenses.
 * GetUnregisteredLicenses calls GetLineitemInfoFromServer, which reads the service base address
 * and timeout from a BrickWrapperInterface, builds an HTTP binding whose security follows the
 * address scheme, and queries the service. Any exception inside that query is logged to the
 * Windows event log and turned into a null response, so the caller then adds nothing. Existing
 * entries in session.UnregisteredLicenses are kept; matches are only appended.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.ServiceModel;
using JaldeMex.LicenseManager.Utility.LineItemInfoService;

/// <summary>
/// Static code moved as function.
/// </summary>
namespace JaldeMex.LicenseManager.Utility
{
    public static class UtilityLineItemInformation
    {
        /// <summary>
        /// Get lineitem data for valid activation Ids.
        /// </summary>
        /// <param name="actIds">activation Ids</param>
        /// <param name="session">session data</param>
        public static void GetUnregisteredLicenses(string[] actIds, SessionData session)
        {
            // Stays true only when both the response and its lineItem array are non-null, which
            // Array.FindAll below needs to avoid an exception.
            bool lineItemInformationvalid = true;

            var responseLineItems = GetLineitemInfoFromServer(actIds);

            if (responseLineItems == null)
            {
                lineItemInformationvalid = false;
            }

            if (responseLineItems != null)
            {
                if (responseLineItems.lineItem == null)
                {
                    lineItemInformationvalid = false;
                }
            }

            if (lineItemInformationvalid)
            {
                // Both fields must be non-null and contain the substrings, matched
                // case-sensitively; an owner "Unknown" with delivery "Printed" is added, while
                // delivery "Electronic" is skipped.
                foreach (var lineItem in Array.FindAll(responseLineItems.lineItem, element => element.licenseOwner != null
                && element.deliveryType != null && element.licenseOwner.Contains("Unknown")
                && element.deliveryType.Contains("Printed")))
                {
                    session.UnregisteredLicenses.Add(new LicenseData { ActivationId = lineItem.activationID, ProductName = lineItem.productName, ProductVersion = lineItem.productVersion });
                }
            }
        }

        /// <summary>
        /// Get LineItem data from server
        /// </summary>
        /// <param name="actIds">Activation Ids</param>
        /// <returns>Returns Response LineItems from the LineItem information Service</returns>
        private static lineItemInformationServiceResponse GetLineitemInfoFromServer(string[] actIds)
        {
            string jonasServices;
            lineItemInformationServiceResponse responseLineItems;
            int checkConnectivityTimeout;
            DateTime webServiceStartTime = DateTime.Now;

            // The wrapper is disposed as soon as the base address and timeout have been copied
            // out; only those two values are used later.
            using (BrickWrapperInterface brickWrapper = new BrickWrapperInterface(ToolLanguage.English))
            {
                jonasServices = brickWrapper.JonasServices;
                checkConnectivityTimeout = brickWrapper.CheckConnectivityTimeout;
            }

            try
            {
                // The endpoint is the configured base address plus a fixed service path, which the
                // log lines below repeat.
                using (var brokerService = new LineItemInfoService.LineItemInformationServiceClient("LineItemInformationService", jonasServices + "/lineiteminformationservice/LineItemInformationService"))
                {
                    Uri productEndpointUri = new Uri(jonasServices);
                    // An https base address gets transport security, and any other scheme gets
                    // none.
                    BasicHttpBinding basicHttpBinding = new BasicHttpBinding { Security = { Mode = productEndpointUri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.InvariantCulture) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None } };
                    // Process-wide setting: the 100-continue handshake is turned off for https and
                    // on for every other scheme.
                    ServicePointManager.Expect100Continue = productEndpointUri.Scheme != Uri.UriSchemeHttps;
                    // All four timeouts share one value in seconds, so a setting of 30 allows 30
                    // seconds for each of open, send, receive and close.
                    basicHttpBinding.SendTimeout = basicHttpBinding.OpenTimeout = basicHttpBinding.ReceiveTimeout = basicHttpBinding.CloseTimeout = TimeSpan.FromSeconds(checkConnectivityTimeout);

                    brokerService.Endpoint.Binding = basicHttpBinding;

                    // Every activation ID goes out in a single request.
                    responseLineItems = brokerService.lineItemInfoByIds(new LineItemInfoService.lineItem { activationID = actIds }, null, null, false);

                    // Elapsed time counts from before the wrapper was created, so it includes
                    // reading the settings as well as the call.
                    CommonBrickWrapperInternal.writeWindowsEventLogEntry("Used URI: " + jonasServices + "/lineiteminformationservice/LineItemInformationService" +
                        Environment.NewLine + "LineItem information service response time in sec: " + (DateTime.Now - webServiceStartTime).TotalSeconds.ToString());
                }
            }
            catch (EndpointNotFoundException enfe)
            {
                // EndpointNotFoundException derives from CommunicationException, so it has to be
                // caught first; every branch logs an error and yields null.
                responseLineItems = null;
                CommonBrickWrapperInternal.writeWindowsEventLogEntry("Used URI: " + jonasServices + "/lineiteminformationservice/LineItemInformationService" +
                    Environment.NewLine + enfe.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (TimeoutException te)
            {
                responseLineItems = null;
                CommonBrickWrapperInternal.writeWindowsEventLogEntry("Used URI: " + jonasServices + "/lineiteminformationservice/LineItemInformationService" +
                    Environment.NewLine + te.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (CommunicationException cex)
            {
                responseLineItems = null;
                CommonBrickWrapperInternal.writeWindowsEventLogEntry("Used URI: " + jonasServices + "/lineiteminformationservice/LineItemInformationService" +
                    Environment.NewLine + cex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                responseLineItems = null;
                CommonBrickWrapperInternal.writeWindowsEventLogEntry("Used URI: " + jonasServices + "/lineiteminformationservice/LineItemInformationService" +
                    Environment.NewLine + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }

            // Null on any caught failure, which GetUnregisteredLicenses treats as no line items.
            return responseLineItems;
        }
    }
}
