/// <summary>
/// Names under which the program keeps its settings.
/// </summary>
public static class AppConstants
{
	/// <summary>The program's own key under the vendor's key, in the registry and in data folders.</summary>
	public const string REG_CONNECT_KEY = "Aware";

	/// <summary>The registry value that holds the serial number; the licence store reads it back by the same name.</summary>
	public const string REG_CONNECT_SN_KEY = SharedStrings.SERIALNUMBER;
}
