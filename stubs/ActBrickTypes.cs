// Stand-in for the types of the maker's activation engine wrapper (ActBrickDotNetWrapper),
// which cannot be had: the enums, the licence and stored request records and the callback.
using System;

namespace ActBrickDotNetWrapper
{
    /// <summary>Called for each action of a transaction; returns 0 to stop, 1 to go on.</summary>
    public delegate int ActTransactionStatusHandler(EnumActionType action, string names, int resourceId);

    /// <summary>Values 6 to 8 are progress actions; the deny infos run from
    /// E_ACTION_AUTHORIZE_ERROR to E_ACTION_LICENSE_VERIFY_ERROR.</summary>
    public enum EnumActionType
    {
        E_ACTION_ACTIVATE_OK = 1,
        E_ACTION_DEACTIVATE_OK = 2,
        E_ACTION_BORROW_OK = 3,
        E_ACTION_DENIAL_REMOVED = 4,
        U_ENUMACTIONTYPE_QUERY_AVAILABILITY = 5,
        E_ACTION_SENDING = 6,
        E_ACTION_RECEIVING = 7,
        E_ACTION_PROCESSING = 8,
        E_ACTION_AUTHORIZE_ERROR = 10,
        E_ACTION_ACTIVATE_ERROR = 11,
        E_ACTION_RETURN_ERROR = 12,
        E_ACTION_RETURN_OK = 13,
        E_ACTION_REPAIR_ERROR = 14,
        E_ACTION_LICENSE_VERIFY_ERROR = 15,
        E_ACTION_REPAIR_OK = 16
    }

    public enum EnumActivationReasonType
    {
        NOT_APPLICABLE = 0,
        U_ENUMACTIVATIONREASON_UNKNOWN = 1,
        Undefined = 2,
        ChargeableReinstallation = 3
    }

    public enum EnumReturnReasonType
    {
        U_ENUMRETURNREASONTYPE_USERREQUEST = 1
    }

    public enum EnumFulfillmentType
    {
        FulfillmentTypeMin = 0,
        FulfillmentEvaltion = 1,
        FulfillmentPublisher = 2,
        FulfillmentServer = 3,
        FulfillmentToken = 4,
        U_ENUMFULFILLIMENTTYPE_SHORTCODE = FulfillmentToken,
        FulfillmentTypeMax = 5
    }

    public enum EnumHypervisorType
    {
        U_ENUMHYPERVISORTYPE_UNUSED = 0
    }

    public enum EnumShortCodeActionType
    {
        U_ACT_UNKNOWN = 0,
        COMPLETE = 1,
        ActivateNewAccumulatdServLicense = 2,
        ActionTypeLicenseReturn = 3,
        ActionTypeLicenseExchange = 4
    }

    public enum EnumSwLicUriType
    {
        SWLIC_URI_BIGHOST = 0,
        WEBstoreUriUnknownAddAct = 1,
        SALEDActIDsUri = 2
    }

    /// <summary>A licence record of trusted storage.</summary>
    [Serializable]
    public class TSLicenseInfo
    {
        public string ProductName { get; set; } = string.Empty;
        public string ProductVersion { get; set; } = string.Empty;
        public string ActivationId { get; set; } = string.Empty;
        public string ActivationDispreadId { get; set; } = string.Empty;
        public string FulfillmentId { get; set; } = string.Empty;
        public EnumFulfillmentType FulfillmentType { get; set; }
        public string CorporateLicenseCompany { get; set; } = string.Empty;
        public uint ConcurrentCount { get; set; }
        public uint HybridCount { get; set; }
        public string PartNumber { get; set; } = string.Empty;
        public string ExpirationDate { get; set; } = "permanent";
        public bool IsDisabledStatus { get; set; }
        public int TrustedBits { get; set; } = 7;
        public string ActivationServerChain { get; set; } = string.Empty;
    }

    /// <summary>A stored request as the engine lists it.</summary>
    [Serializable]
    public class CTStoredRequestInfo
    {
        public string RequestReference { get; set; } = string.Empty;
    }
}
