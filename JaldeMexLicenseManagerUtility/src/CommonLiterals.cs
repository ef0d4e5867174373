namespace JaldeMex.LicenseManager.Utility
{
	/// <summary>
	/// used for marshalling https://msdn.microsoft.com/en-us/library/ms973872.aspx
	/// </summary>
	internal enum AllocMethod
	{
		/// <summary>
		/// allocated with Marshall.AllocHGlobal()
		/// </summary>
		HGlobal = 0,

		/// <summary>
		/// allocated with Marshall.AllocCoTaskMem()
		/// </summary>
		CoTaskMem = 1
	}

	/// <summary>
	/// Event log literals
	/// </summary>
	internal static class CommonBrickLiterals
	{
		/// <summary>
		/// Registry path of the event log
		/// </summary>
		internal const string RegistryEventLogPath = "SYSTEM\\CurrentControlSet\\services\\eventlog";

		/// <summary>
		/// Registry key of the event message file
		/// </summary>
		internal const string RegistryEventLogKey = "EventMessageFile";

		/// <summary>
		/// Event log name
		/// </summary>
		internal const string EventLogSourceName = "Application";

		/// <summary>
		/// Event log source
		/// </summary>
		internal const string EventLogBrickSource = "FLM_UI";
	}

	/// <summary>
	/// Common column and node literals
	/// </summary>
	public static class CommonLiterals
	{
		/// <summary>
		/// Column.
		/// </summary>
		public const string ColumnProductName = "ProductName";

		/// <summary>
		/// Column.
		/// </summary>
		public const string ColumnProductVersion = "ProductVersion";

		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeFulfillmentId = "FulfillmentId";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeFulfillmentDictionary = "FulfillmentDictionary";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeKey = "key";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeFeatures = "features";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeValue = "Value";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeShortCode = "ShortCode";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeProductId = "ProductId";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeExpiry = "Expiry";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeName = "Name";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeFulfillmentType = "FulfillmentType";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodePublisherDuration = "PUBLISHER_DEFINED_DURATION";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrNodeDataDictionary = "DataDictionary";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrFeatureLineSerialId = "SN=";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string AsrFeatureLinePartId = "PN=";
		/// <summary>
		/// Excel column
		/// </summary>
		public const string ColumnExpirationDate = "ExpirationDate";
	}
}
