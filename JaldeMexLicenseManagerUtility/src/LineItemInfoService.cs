/*
 * Client-side WCF contract for a back-end lookup of line items by activation id, using
 * XmlSerializer message formats. The data classes mirror the service's message shapes, so their
 * lower-case property names serve as the element names. LineItemInformationServiceClient takes an
 * endpoint configuration name from the application config and an address. It forwards each call
 * unchanged over its channel.
 */
using System.ServiceModel;

namespace JaldeMex.LicenseManager.Utility.LineItemInfoService
{
    /// <summary>
    /// Client proxy of the licence back end's line item information service.
    /// </summary>
    [ServiceContract(Namespace = "http://jaldemex.com/lineiteminformationservice", ConfigurationName = "LineItemInfoService.ILineItemInformationService")]
    [XmlSerializerFormat]
    public interface ILineItemInformationService
    {
        [OperationContract]
        lineItemInformationServiceResponse lineItemInfoByIds(lineItem lineItem, string userId, string locale, bool includeEntitlements);
    }

    public class lineItem
    {
        public string[] activationID { get; set; }
    }

    public class lineItemInformation
    {
        public string activationID { get; set; }

        public string productName { get; set; }

        public string productVersion { get; set; }

        public string licenseOwner { get; set; }

        public string deliveryType { get; set; }
    }

    public class lineItemInformationServiceResponse
    {
        public lineItemInformation[] lineItem { get; set; }
    }

    public class LineItemInformationServiceClient : ClientBase<ILineItemInformationService>, ILineItemInformationService
    {
        public LineItemInformationServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, new EndpointAddress(remoteAddress))
        {
        }

        public lineItemInformationServiceResponse lineItemInfoByIds(lineItem lineItem, string userId, string locale, bool includeEntitlements)
        {
            // Service faults and communication failures from the channel reach the caller as
            // exceptions.
            return Channel.lineItemInfoByIds(lineItem, userId, locale, includeEntitlements);
        }
    }
}
