/// <summary>
/// The state of the licence of this installation.
/// </summary>
public enum LicenseStatus
{
	/// <summary>The serial number kept for this installation validates.</summary>
	Activated,
	/// <summary>No valid serial number, but the trial period has not run out.</summary>
	Trial,
	/// <summary>No valid serial number, and the trial period has run out.</summary>
	Expired
}
