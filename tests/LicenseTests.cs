using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace aware.Tests
{
	/// <summary>
	/// The licence rules, from an unlicensed program as a new user has it: no licence key in the registry.
	/// A licence key already on the machine is put back afterwards.
	/// </summary>
	public class LicenseTests : IDisposable
	{
		private readonly Hashtable before = new Hashtable();

		public LicenseTests()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LicensePaths.RegistryPath))
			{
				foreach (string name in key == null ? new string[0] : key.GetValueNames())
				{
					before[name] = key.GetValue(name);
				}
			}
			Registry.LocalMachine.DeleteSubKeyTree(LicensePaths.RegistryPath, false);
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(LicensePaths.RegistryPath, false);
			if (before.Count > 0)
			{
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LicensePaths.RegistryPath))
				{
					foreach (DictionaryEntry value in before)
					{
						key.SetValue((string)value.Key, value.Value);
					}
				}
			}
		}

		private static LicenseStore NewStore()
		{
			return new LicenseStore(new ESellerLicensor());
		}

		/// <summary>Activates through the program's command, typing into its registration dialog.</summary>
		private static void Activate(string typed)
		{
			Timer typist = new Timer();
			typist.Interval = 50;
			typist.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is RegistrationDialog)
					{
						typist.Stop();
						((RegistrationDialog)form).SerialNumber = typed;
						form.AcceptButton.PerformClick();
						return;
					}
				}
			};
			typist.Start();
			try
			{
				new LicenseActivateCommand().Perform(null);
			}
			finally
			{
				typist.Dispose();
			}
		}

		[Fact]
		public void NewUserIsInTrial()
		{
			LicenseStore store = NewStore();
			Assert.Equal(string.Empty, store.SerialNumber);
			Assert.False(store.IsRegistered);
			Assert.False(store.IsCrippled);
		}

		[Fact]
		public void TrialRunsOutThirtyOneDaysAfterTheKeptDateAndAFutureDateGivesNone()
		{
			LicenseStore.KeepTrialStart(DateTime.Now.AddDays(-30));
			Assert.False(NewStore().IsCrippled);
			LicenseStore.KeepTrialStart(DateTime.Now.AddDays(-32));
			LicenseStore store = NewStore();
			Assert.True(store.IsCrippled);
			Assert.False(store.IsRegistered);
			LicenseStore.KeepTrialStart(DateTime.Now.AddDays(30));
			Assert.True(NewStore().IsCrippled);
		}

		[Fact]
		public void TypedSerialNumberIsRefusedWithTheLicensorsMessageAndAnEmptyOneBeforeAsking()
		{
			CategorizedException refused = Assert.Throws<CategorizedException>(() => Activate("1234-5678-9012"));
			Assert.Equal(SharedStrings.ACTIVATION_FAILED + SharedStrings.INVALID_SERIAL_NUMBER, refused.Message);
			Assert.Equal(string.Empty, NewStore().SerialNumber);
			refused = Assert.Throws<CategorizedException>(() => Activate("  "));
			Assert.Equal(SharedStrings.INVALID_SERIAL_NUMBER, refused.Message);
			Assert.Equal(string.Empty, NewStore().SerialNumber);
		}

		[Fact]
		public void UnpaidPurchaseLeavesTheLicenceAsItWas()
		{
			LicenseManager.Instance().PurchaseLicense();
			Assert.Equal(string.Empty, LicenseManager.Instance().SerialNumber);
			Assert.False(LicenseManager.Instance().IsRegistered);
			LicenseStore store = NewStore();
			Assert.Equal(string.Empty, store.SerialNumber);
			Assert.False(store.IsCrippled);
		}
	}
}
