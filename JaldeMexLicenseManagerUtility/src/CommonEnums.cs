using System;
using System.ComponentModel;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
	/// <summary>
	/// Specifies which dialog will be shown.
	/// </summary>
	public enum DialogId
	{
		/// <summary>
		/// Select action
		/// </summary>
		Task,

		/// <summary>
		/// Select license types
		/// </summary>
		Method,

		/// <summary>
		/// Activate license by activation id
		/// </summary>
		ActivationId,

		/// <summary>
		/// Activation by ID+Phone
		/// </summary>
		IdPhone,

		/// <summary>
		/// Activation by ID not interested if it was ordered by phone
		/// </summary>
		IdAny,

		/// <summary>
		/// Select product to order
		/// </summary>
		ProductList,

		/// <summary>
		/// Enter email address
		/// </summary>
		Email,

		/// <summary>
		/// Enter location for xml files
		/// </summary>
		XmlLocation,

		/// <summary>
		/// Miscellaneous server connection params
		/// </summary>
		Server,

		/// <summary>
		/// Instruction if processed on Standard PC
		/// </summary>
		Instruction,

		/// <summary>
		/// Instruction specifically for mailing
		/// </summary>
		InstructionMail,

		/// <summary>
		/// Show complete result
		/// </summary>
		Complete,

		/// <summary>
		/// Show complete result with update link
		/// </summary>
		CompleteUpdate,

		/// <summary>
		/// Show processing step
		/// </summary>
		Process,

		/// <summary>
		/// Of no special interest
		/// </summary>
		Finish
	}

	/// <summary>
	/// Describes the result of opening request to an ad-hoc connected dongle
	/// </summary>
	public enum DongleState
	{
		/// <summary>
		/// Should not occur, exceptions occured
		/// </summary>
		Undefined = -1,

		/// <summary>
		/// Dongle uses the default directory
		/// </summary>
		Configured,

		/// <summary>
		/// Directory contains a request file
		/// </summary>
		FileOnly,

		/// <summary>
		/// Directory contains no request file
		/// </summary>
		PluggedIn,

		/// <summary>
		/// Something was added
		/// </summary>
		Added,

		/// <summary>
		/// Something was removed
		/// </summary>
		Removed
	}

	/// <summary>
	/// Kind of document to be loaded
	/// </summary>
	public enum FormType
	{
		/// <summary>
		/// Main dialog, should be located at the beginning
		/// </summary>
		RegisterLicenseDialog,

		/// <summary>
		/// Document for mouse-click setup
		/// </summary>
		AssignLicenseReminder,

		/// <summary>
		/// Document for mouse-click return
		/// </summary>
		ReturnReminder
	}

	/// <summary>
	/// Kind of fulfillment
	/// </summary>
	[TypeConverter(typeof(FulfillmentTypeConverter))]
	public enum FulfillmentType
	{
		/// <summary>
		/// Undetermined
		/// </summary>
		Undefined = -1,

		/// <summary>
		/// Limted free 'Lite' edition as a result of corporate trial
		/// </summary>
		FreeTool = 0,

		/// <summary>
		/// Generic purchased fulfillment
		/// </summary>
		ShortCode,

		/// <summary>
		/// Individual purchased trial version
		/// </summary>
		Trial,

		/// <summary>
		/// Corporate trial version
		/// </summary>
		CorporateTrial,

		/// <summary>
		/// arbitrary
		/// </summary>
		Any,

		/// <summary>
		/// Server fulfillment
		/// </summary>
		Server,

		/// <summary>
		/// Concurrent fulfillment
		/// </summary>
		Concurrent,

		/// <summary>
		/// Hybrid fulfillment
		/// </summary>
		Hybrid
	}

	/// <summary>
	/// what parts of ManualProtection are wanted to be executed by this run-after tag,
	/// depending on the activation method, phone needs asr
	/// </summary>
	public enum DialogPosition
	{
		/// <summary>
		/// Empty
		/// </summary>
		First,

		/// <summary>
		/// All stuff in the middle, below data interpretation
		/// </summary>
		Centered,

		/// <summary>
		/// all stuff after the activation via web
		/// </summary>
		LastWeb,

		/// <summary>
		/// all stuff after the activation via 'portal only'
		/// </summary>
		Last,

		/// <summary>
		/// Phone after ordering a dongle
		/// </summary>
		LastPhone,

		/// <summary>
		/// return with phone
		/// </summary>
		LastReturnPhone
	}

	/// <summary>
	/// Kind of activation, reflects dialog behavior and happens automatically unless forced by getop
	/// </summary>
	[TypeConverter(typeof(ActivationMethodConverter))]
	public enum ActivationMethod
	{
		/// <summary>
		/// Undetermined
		/// </summary>
		Undefined = -1,

		/// <summary>
		/// Direct linking and everything can be done through lfg
		/// </summary>
		ByWeb = 0,

		/// <summary>
		/// Lfg uses manual protection and collects data in a file to be supplied in fno
		/// </summary>
		ByPortal,

		/// <summary>
		/// Telephone contact with hotline
		/// </summary>
		ByPhone,

		/// <summary>
		/// Send a mail to hotline
		/// </summary>
		ByMail,

		/// <summary>
		/// Mobile is not yet available
		/// </summary>
		ByMobile
	}

	/// <summary>
	/// An enumeration of all relevant command line program errors
	/// </summary>
	public enum CommandLineError
	{
		/// <summary>
		/// Everything went well.
		/// </summary>
		None = 0,

		/// <summary>
		/// Product name is missing.
		/// </summary>
		NameMissing,

		/// <summary>
		/// Product version is missing.
		/// </summary>
		VersionMissing,

		/// <summary>
		/// Only CodeMeter values are allowed.
		/// </summary>
		InvalidId,

		/// <summary>
		/// There are extra options unknown to the application.
		/// </summary>
		UnknownOption,

		/// <summary>
		/// An intermediate parsing error, indicates a coding error.
		/// </summary>
		InvalidSeatFormat,

		/// <summary>
		/// Too many seats are provided so that the calculated number exceeds a 32-bit value.
		/// </summary>
		SeatOverflow,

		/// <summary>
		/// There are no options set for Internet or Phone.
		/// </summary>
		AllMethodsUnknown,

		/// <summary>
		/// A manual License Protection is not possible without an Activation Code.
		/// </summary>
		PhoneWithoutAsr,

		/// <summary>
		/// Phone option needs online, this excludes free.
		/// </summary>
		NoMethodForFree,

		/// <summary>
		/// There was an error while the activation. 
		/// </summary>
		ActivationFailed,

		/// <summary>
		/// An access to properties which do not exist or invalid definition of requested result.
		/// </summary>
		ImpossibleActivation,

		/// <summary>
		/// An activation by phone was attempted after using an Internet activation, or vice versa.
		/// </summary>
		IncorrectActivationMethod,

		/// <summary>
		/// There is no valid mail adress specified.
		/// </summary>
		InvalidEmail,

		/// <summary>
		/// Too many licenses specified. Today this is impossible because we count in 1:1 steps.
		/// </summary>
		TooManyLicensesToActivate,

		/// <summary>
		/// Mobile product without asr
		/// </summary>
		MobileWithoutAsr
	}

	/// <summary>
	/// Defines the tags of the dialog buttons
	/// </summary>
	public enum ButtonTag
	{
		/// <summary>
		/// About menu item tag
		/// </summary>
		About,

		/// <summary>
		/// Next button tag
		/// </summary>
		Next,

		/// <summary>
		/// Cancel button tag
		/// </summary>
		Cancel,

		/// <summary>
		/// Support button tag
		/// </summary>
		Support,

		/// <summary>
		/// Back button tag
		/// </summary>
		Back,

		/// <summary>
		/// Finish button tag
		/// </summary>
		Finish,

		/// <summary>
		/// Print button tag
		/// </summary>
		Print,

		/// <summary>
		/// Continue button tag
		/// </summary>
		Continue,

		/// <summary>
		/// Continue mainteance button tag
		/// </summary>
		ContinueMaintenance,

		/// <summary>
		/// Help button tag
		/// </summary>
		Help,

		/// <summary>
		/// Finish phone button tag
		/// </summary>
		FinishPhone
	}

	/// <summary>
	/// Common error states 
	/// </summary>
	public enum ErrorState
	{
		/// <summary>
		/// Nothing wrong
		/// </summary>
		Success,

		/// <summary>
		/// Beginning usage of bricks dlls failed
		/// </summary>
		BrickFailed,

		/// <summary>
		/// Beginning usage of bricks dlls failed and the error occured on the first try.<br />Further messages are to be suppressed.
		/// </summary>
		BrickFailedOnFirst,

		/// <summary>
		/// Load failure is different because of missing dll or xml protection header issue
		/// </summary>
		BrickLoadError,

		/// <summary>
		/// There is an unacceptable input in a field
		/// </summary>
		InvalidInput,

		/// <summary>
		/// No mail address validated
		/// </summary>
		NoMailAddress,

		/// <summary>
		/// Something went wrong
		/// </summary>
		Invalid,

		/// <summary>
		/// Invalid ID
		/// </summary>
		InvalidId,

		/// <summary>
		/// ID is empty
		/// </summary>
		EmptyId,

		/// <summary>
		/// Mail addresss contains not enough information (x@y)
		/// </summary>
		InvalidMail,

		/// <summary>
		/// The result list contains no selected entry
		/// </summary>
		NoMatchEntry,

		/// <summary>
		/// Brick does not have enough days to protect this license request
		/// </summary>
		InsufficientDays,

		/// <summary>
		/// Amount of 'seats' exceeds quantity requested
		/// </summary>
		InsufficientCount,

		/// <summary>
		/// System or capture rights problem
		/// </summary>
		InsufficientAccess,

		/// <summary>
		/// A requested feature is not yet implemented
		/// </summary>
		NotImplemented,

		/// <summary>
		/// Constructing the parameters to the brick went wrong, should never happen
		/// </summary>
		InvalidCommandLine,

		/// <summary>
		/// Constructing the asr request information out of available data went wrong
		/// </summary>
		CreateShortRequestFailed,

		/// <summary>
		/// Already existing license must not be activated twice
		/// </summary>
		AlreadyExists,

		/// <summary>
		/// Service is not running
		/// </summary>
		ServiceNotRunning,

		/// <summary>
		/// Service not available
		/// </summary>
		ServiceNotAvailable,

		/// <summary>
		/// Response to webrequest did not arrive in time
		/// </summary>
		ServiceTimeout,

		/// <summary>
		/// User performs an intermediate exit
		/// </summary>
		UserCancel,

		/// <summary>
		/// The vendor's License Manager daemon was not found.
		/// </summary>
		DaemonMissing,

		/// <summary>
		/// License Manager daemon '&lt;COMPANY&gt;' was found though no access to server.
		/// </summary>
		OtherDaemon,

		/// <summary>
		/// Stored response file contained something unexpected
		/// </summary>
		ErrorOnStoredRequest,

		/// <summary>
		/// Link from prewritten email could not be used
		/// </summary>
		WebLinkEmpty,

		/// <summary>
		/// Link from prewritten email could not be used
		/// </summary>
		WebLinkInvalid,

		/// <summary>
		/// License request wants to be activated twice
		/// </summary>
		AlreadyActivated,

		/// <summary>
		/// File seems to be intact, but does not contain the right answer
		/// </summary>
		IncompleteReturn,

		/// <summary>
		/// Comparison with previous activation is impossible
		/// </summary>
		WrongActivationId,

		/// <summary>
		/// Request file path is not valid.
		/// </summary>
		InvalidRequestFilePath,

		/// <summary>
		/// The activation brick could not send the request.
		/// </summary>
		BrickSendFailed,

		/// <summary>
		/// The activation id is already used by a disabled product.
		/// </summary>
		DuplicateActivationIdOnDisabledProduct
	}

	/// <summary>
	/// The tasks the utility performs on licenses.
	/// </summary>
	public enum UtilityTask
	{
		None,
		Activate,
		Return,
		Repair,
		Update,
		Complete,
		Detach
	}

	/// <summary>
	/// The languages of the tool; each value is the LCID of its culture.
	/// </summary>
	[TypeConverter(typeof(ToolLanguageConverter))]
	public enum ToolLanguage
	{
		Undefined = 0,
		English = 1033,
		German = 1031,
		French = 1036,
		Spanish = 1034,
		Italian = 1040,
		Portuguese = 1046,
		Chinese = 2052,
		Japanese = 1041,
		Korean = 1042,
		Russian = 1049,
		Turkish = 1055
	}

	/// <summary>
	/// The state of a license.
	/// </summary>
	[TypeConverter(typeof(LicenseStateConverter))]
	public enum LicenseState
	{
		Undefined,
		Enabled,
		Disabled,
		Expired,
		Untrusted,
		Borrowed
	}

	/// <summary>
	/// The type of a license.
	/// </summary>
	[TypeConverter(typeof(LicenseTypeConverter))]
	public enum LicenseType
	{
		Undefined,
		Permanent,
		Limited,
		NodeLocked,
		Server
	}

	/// <summary>
	/// The work a loading animation waits for.
	/// </summary>
	public enum ProgressType
	{
		Loading,
		Connecting,
		ConnectingOnLoad,
		Delaying,
		Processing,
		RestartingService,
		ServerLicenses,
		ReadingOptionFile
	}

	/// <summary>
	/// Status ids of the activation server telling that the information already exists.
	/// </summary>
	public enum StatusCode
	{
		WebRegistrationAlreadyExist = 7401,
		PdfRegistrationAlreadyExist = 7402,
		WebUpdateInfoAlreadyExist = 7403
	}
}
