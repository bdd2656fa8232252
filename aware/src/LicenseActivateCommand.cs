using System.Windows.Forms;

/// <summary>
/// Asks for a serial number and activates it.
/// </summary>
public class LicenseActivateCommand : UiAction
{
	protected override bool InternalPerform(Control sender)
	{
		using (IRegistrationDialog dialog = new RegistrationDialog())
		{
			dialog.SerialNumber = LicenseManager.Instance().SerialNumber;

			if (dialog.ShowDialog(sender) != DialogResult.OK)
			{
				return false;
			}

			string serialNumber = dialog.SerialNumber.Trim();

			if (serialNumber.Length == 0)
			{
				throw new CategorizedException(SharedStrings.INVALID_SERIAL_NUMBER);
			}

			try
			{
				LicenseManager.Instance().ActivateLicense(serialNumber);
			}
			catch (ServiceException ex)
			{
				throw new CategorizedException(ex.Message, ex);
			}

			return true;
		}
	}
}
