using System.Windows.Forms;



/// <summary>
/// Provides an abstract interface for classes that need to be able to
/// activate and deactivate software based on some type of serial number. 
/// </summary>
public interface ILicenseManager {
  /// <summary>
  /// Non-interactive validation
  /// </summary>
  void ValidateLicense(string serialNumber);

  /// <summary>
  /// Activates the provided license.
  /// </summary>
  void ActivateLicense(string serialNumber);

  /// <summary>
  /// Purchases the license
  /// </summary>
  string PurchaseLicense();
}
