using System;
using System.Globalization;
using Microsoft.Win32;

/// <summary>
/// The licence status of the installation, and the date its trial began. That date is kept beside the serial
/// number, in the registry key <see cref="LicensePaths.RegistryPath"/> of the local machine (under Mono: the
/// machine registry folder, /etc/mono/registry unless MONO_REGISTRY_PATH names another).
/// </summary>
public partial class LicenseStore
{
	/// <summary>The registry value that holds the date the trial began.</summary>
	internal const string TrialStartKey = "TrialStart";

	/// <summary>
	/// Reads the date the trial began. On the first start, as a new user has it, there is none yet: the trial
	/// begins now and that date is kept. A kept date that can't be read or lies in the future, or a first date
	/// that can't be kept, leaves no trial (the date is taken as long past).
	/// </summary>
	private void ExpiredDate()
	{
		string kept = GetRegistryData(TrialStartKey);

		if (kept.Length == 0)
		{
			expDate = DateTime.Now;

			try
			{
				KeepTrialStart(expDate);
			}
			catch (Exception ex)
			{
				TraceLogger.GetInstance().LogWarning(string.Format(SharedStrings.REGISTRY_UPDATE_FAILED, ex.Message));
				expDate = DateTime.MinValue;
			}
		}
		else if (!DateTime.TryParseExact(kept, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out expDate)
			|| expDate > DateTime.Now)
		{
			expDate = DateTime.MinValue;
		}
	}

	/// <summary>
	/// Keeps the date the trial began.
	/// </summary>
	internal static void KeepTrialStart(DateTime date)
	{
		using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(LicensePaths.RegistryPath))
		{
			rk.SetValue(TrialStartKey, date.ToString("o", CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// True when the kept serial number validates.
	/// </summary>
	public bool IsRegistered
	{
		get
		{
			return InternalCrippleStatus == LicenseStatus.Activated;
		}
	}

	/// <summary>
	/// True when no serial number validates and the trial period has run out.
	/// </summary>
	public bool IsCrippled
	{
		get
		{
			return InternalCrippleStatus == LicenseStatus.Expired;
		}
	}
}
