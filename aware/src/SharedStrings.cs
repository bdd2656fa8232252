/// <summary>
/// The names and messages of licensing. The product id, the unlock code, the validation code and the backup code
/// are only the names under which the licensing control knows this product; none of them is a key.
/// </summary>
public static class SharedStrings
{
	#region names the licensing control receives
	public const string PRODUCTID = "aware";
	public const string UNLOCKCODE = "aware-unlock";
	public const string VALIDATION_CODE = "aware-validation";
	public const string BACKUP_CODE = "aware-backup";
	#endregion

	#region registry value names
	public const string USER = "User";
	public const string COMPANY = "Company";
	public const string SERIALNUMBER = "SerialNumber";
	#endregion

	#region messages
	/// <summary>Followed by the reason.</summary>
	public const string VALIDATION_FAILED = "The licence could not be checked. ";
	/// <summary>Followed by the reason.</summary>
	public const string ACTIVATION_FAILED = "The licence could not be activated. ";
	/// <summary>{0}: the status number the licensing control answered.</summary>
	public const string STATUS = "The licensing service answered with status {0}.";
	public const string INVALID_SERIAL_NUMBER = "The serial number is not valid.";
	public const string DATABASE_INTEGRITY = "The licence records on this computer are damaged.";
	public const string VALIDATION_UNAVAILABLE = "The licence can not be checked at the moment.";
	public const string VALIDATION_CODE_MISMATCH = "The activation kept on this computer belongs to another serial number.";
	public const string UNREGISTERED_VERSION = "This copy has not been activated yet.";
	public const string INTERNAL_ERROR = "The licensing service failed.";
	public const string EXECUTION_ERROR = "The licensing service could not be started.";
	public const string ACTIVATION_CODE_FILE_NOT_FOUND = "The activation file was not found.";
	public const string INVALID_ACTIVATION_CODE_FILE = "The activation file is not valid.";
	public const string NO_MATCHING_UNLOCK_CODE_FOUND = "The activation does not match this product.";
	public const string ACTIVATION_UNAVAILABLE = "The activation server can not be reached.";
	public const string INVALID_SETUP = "The purchase is not set up correctly.";
	public const string PURCHASE_OUT_OF_RANGE = "The purchase answered with a number of serial numbers out of range.";
	public const string PURCHASE_NO_SERIAL_NUMBER = "The purchase ended without a serial number.";
	/// <summary>Followed by the position asked for.</summary>
	public const string PURCHASE_INVALID_INDEX = "The purchase holds no serial number at position ";
	/// <summary>{0}: the reason.</summary>
	public const string REGISTRY_UPDATE_FAILED = "The licence could not be stored: {0}";
	#endregion
}
