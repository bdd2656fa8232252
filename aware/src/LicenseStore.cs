using System;
using Microsoft.Win32;

/// <summary>
/// Stores registration info in the registry for the current machine.
/// </summary>
public partial class LicenseStore : IRegistrationInfo
{
	#region LicenseStore fields
	private static object padlock = new object();
	private ILicenseManager licensor;
	private string serialNumber;
	private string sn;
	private string user;
	private string company;
	private DateTime expDate;
	#endregion LicenseStore fields

	#region LicenseStore ctr
	/// <summary>
	/// Initializes a new instance of the LicenseStore class.
	/// </summary>
	public LicenseStore(ILicenseManager licensor)
	{
		this.licensor = licensor;
		this.user = GetRegistryData(SharedStrings.USER);
		this.company = GetRegistryData(SharedStrings.COMPANY);
		this.sn = GetRegistryData(SharedStrings.SERIALNUMBER);
		ExpiredDate();
	}
	#endregion LicenseStore ctr		

	#region LicenseStore helper methods
	private string GetRegistryData(string key)
	{
		using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(LicensePaths.RegistryPath))
		{
			if (rk != null)
			{
				return (string)rk.GetValue(key, string.Empty);
			}				
		}

		return string.Empty;
	}

	private void Validate(string serialNumber)
	{
		if (this.serialNumber != serialNumber)
		{
			licensor.ValidateLicense(serialNumber);
			this.serialNumber = serialNumber;
		}
	}

	private bool NotExpired()
	{
		TimeSpan diff = DateTime.Now.Subtract(expDate);
		return diff.TotalDays <= 31d;
	}
	#endregion LicenseStore helper methods

	#region IRegistrationInfo interface implementation
	public string User
	{
		get
		{			
			return user;
		}
	}

	public string Company
	{
		get
		{
			return company;
		}
	}

	public string SerialNumber
	{
		get
		{
			lock(padlock)
			{
				return this.sn;
			}				
		}
		set
		{
			lock(padlock)
			{
				if (this.sn != value)
				{
					Validate(value);
					this.sn = value;

					try
					{							
						using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(LicensePaths.RegistryPath))
						{
							if (rk != null)
							{
								rk.SetValue(AppConstants.REG_CONNECT_SN_KEY, value);
							}
						}
					}
					catch (Exception ex)
					{
						throw new CategorizedException(SharedStrings.REGISTRY_UPDATE_FAILED, ex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Determines whether the serial number is activated, or else whether
	/// the installation is still within its trial period.
	/// </summary>
	private LicenseStatus InternalCrippleStatus
	{
		get
		{
			try
			{
				lock(padlock)
				{
					Validate(this.SerialNumber);
				}

				return LicenseStatus.Activated;
			}
			catch(ServiceException)
			{
				// okay, we're not registered, but we may still be in the trial period...
			}

			return NotExpired() ? LicenseStatus.Trial : LicenseStatus.Expired;
		}
	}
	#endregion IRegistrationInfo interface implementation
}
