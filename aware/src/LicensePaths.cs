using System.IO;

/// <summary>
/// Locations used to store license information.
/// </summary>
public class LicensePaths
{
	public static readonly string DataFolder = string.Format(@"LorroTor{0}{1}", Path.DirectorySeparatorChar, AppConstants.REG_CONNECT_KEY);

	public static readonly string RegistryPath = string.Format(@"Software{0}{1}", Path.DirectorySeparatorChar, DataFolder);
}
