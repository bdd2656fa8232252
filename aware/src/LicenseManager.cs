using System.Runtime.CompilerServices;

/// <summary>
/// Exposes methods that manage software licensing. No user interface
/// elements are presented by this class, it's public interface consists
/// of methods that enable an application to force license validation,
/// product activation or a license purchase.
/// </summary>
public class LicenseManager
{
	#region LicenseManager fields
	private static LicenseManager singleton = null;
	private static readonly object padlock = new object();
	private ILicenseManager licensor = null;
	private IRegistrationInfo provider = null;
	#endregion LicenseManager fields

	#region LicenseManager ctor
	/// <summary>
	/// Protected constructor, used to instantiate the singleton
	/// when the Instance property is first referenced.
	/// </summary>
	protected LicenseManager() : base()
	{
		licensor = new ESellerLicensor();
		provider = new LicenseStore(licensor);
	}
	#endregion LicenseManager ctor

	#region LicenseManager methods
	/// <summary>
	/// Installs a license into the current installation.
	/// </summary>
	/// <param name="serialNumber">string - The serial number to be installed.</param>
	public virtual void ActivateLicense(string serialNumber)
	{
		licensor.ActivateLicense(serialNumber);
		provider.SerialNumber = serialNumber;
	}

	/// <summary>
	/// Determines if the supplied license is valid against the registered
	/// local files.
	/// </summary>
	/// <param name="serialNumber">The serial number to validate.</param>
	public virtual void ValidateLicense(string serialNumber)
	{
		licensor.ValidateLicense(serialNumber);
	}		

	/// <summary>
	/// Purchases a license and stores the resulting serial number.
	/// </summary>
	public virtual void PurchaseLicense()
	{
		string serialNumber = licensor.PurchaseLicense();

		// If the purchase routine succeeds, store the new serial number.
		if (serialNumber != null)
		{
			provider.SerialNumber = serialNumber;
		}
	}
	#endregion LicenseManager methods

	#region LicenseManager props
	/// <summary>
	/// The current user name or identification, if any.
	/// </summary>
	public virtual string User
	{
		get
		{
			return provider.User;
		}
	}

	/// <summary>
	/// The current company name, if any.
	/// </summary>
	public virtual string Company
	{
		get
		{
			return provider.Company;
		}
	}

	/// <summary>
	/// The current serial number, if any.
	/// </summary>
	public virtual string SerialNumber
	{
		get
		{
			return provider.SerialNumber;
		}
	}

	/// <summary>
	/// True if the provider determines the application to be registered with
	/// a valid serial number.
	/// </summary>
	public virtual bool IsRegistered
	{
		get
		{
			return provider.IsRegistered;
		}
	}

	/// <summary>
	/// True if the provider determines the application to be in trial mode
	/// and has expired.
	/// </summary>
	public bool isExpired
	{
		get
		{
			return provider.IsCrippled;
		}
	}
	#endregion LicenseManager props

	#region LicenseManager singleton
	/// <summary>
	/// The singleton instance of the LicenseManager class.
	/// </summary>
	public static LicenseManager Instance()
	{
		lock (padlock)
		{
			if (singleton == null)
			{
				singleton = new LicenseManager();
			}

			return singleton;
		}
	}
	#endregion LicenseManager singleton
}
