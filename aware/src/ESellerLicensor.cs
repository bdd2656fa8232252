using ESELLERATECONTROL350Lib;


#region ESellerLicensor implementation

/// <summary>
/// Validates, activates and purchases licenses through the eSellerate control.
/// </summary>
public class ESellerLicensor : ILicenseManager
{
	public ESellerLicensor()
	{
		// no operation
	}

	#region Implementation of ILicenseManager
	/// <summary>
	/// Validates the supplied serial number and its local activation.
	/// </summary>
	/// <param name="serialNumber">The serial number to validate.</param>
	public void ValidateLicense(string serialNumber)
	{
		ValidationException.RequireNonNull(serialNumber);

		eSellerClass esc = null;
		long status;

		try
		{
			esc = new eSellerClass();

			// Validate the serial number locally.
			status = esc.ValidateSerialNumber(serialNumber, string.Empty, string.Empty, SharedStrings.PRODUCTID);

			if (status < 0)
			{
				throw new ServiceException(SharedStrings.INVALID_SERIAL_NUMBER);
			}

			// Validate the locally cached registration file for the given serial number.
			status = esc.ValidateActivation(SharedStrings.PRODUCTID, SharedStrings.UNLOCKCODE, serialNumber);
			
			if (status != 0)
			{
				string msg = string.Format(SharedStrings.STATUS, status);

				switch (status)
				{
					case -2:
						msg = SharedStrings.DATABASE_INTEGRITY;
						break;
					case -1:
						msg = SharedStrings.INVALID_SERIAL_NUMBER;
						break;
					case -25006:
						msg = SharedStrings.VALIDATION_UNAVAILABLE;
						break;
					case -25007:
						msg = SharedStrings.VALIDATION_CODE_MISMATCH;
						break;
					case -25008:
						msg = SharedStrings.UNREGISTERED_VERSION;
						break;
				}

				throw new ServiceException(SharedStrings.VALIDATION_FAILED + msg);
			}
		}
		finally
		{
			esc = null;
		}
	}

	/// <summary>
	/// Activates the supplied serial number.
	/// </summary>
	/// <param name="serialNumber">The serial number to activate.</param>
	public void ActivateLicense(string serialNumber)
	{
		ValidationException.RequireNonNull(serialNumber);
		eSellerClass esc = null;
		int status;

		try
		{
			esc = new eSellerClass();
			status = esc.ActivateSerialNumber(SharedStrings.PRODUCTID, SharedStrings.UNLOCKCODE, serialNumber, 1);

			if (status != 0)
			{
				string msg = string.Format(SharedStrings.STATUS, status);

				switch (status)
				{
					case -2:
						msg = SharedStrings.DATABASE_INTEGRITY;
						break;
					case -1:
						msg = SharedStrings.INVALID_SERIAL_NUMBER;
						break;
					case -25000:
						msg = SharedStrings.INTERNAL_ERROR;
						break;
					case -25001:
						msg = SharedStrings.EXECUTION_ERROR;
						break;
					case -25003:
						msg = SharedStrings.ACTIVATION_CODE_FILE_NOT_FOUND;
						break;
					case -25004:
						msg = SharedStrings.INVALID_ACTIVATION_CODE_FILE;
						break;
					case -25005:
						msg = SharedStrings.NO_MATCHING_UNLOCK_CODE_FOUND;
						break;
					case -25009:
						msg = SharedStrings.ACTIVATION_UNAVAILABLE;
						break;
				}

				throw new ServiceException(SharedStrings.ACTIVATION_FAILED + msg);
			}
		}
		finally
		{
			esc = null;
		}
	}

	/// <summary>
	/// Runs a purchase and returns the purchased serial number, or null
	/// when the purchase was cancelled.
	/// </summary>
	/// <returns>The new serial number.</returns>
	public string PurchaseLicense()
	{
		eSellerClass esc = null;
		int status;
		int sncount;
		string serialNumber;

		try
		{
			esc = new eSellerClass();

			status = esc.Purchase(SharedStrings.PRODUCTID, SharedStrings.UNLOCKCODE,
				"Example Company", "1 Example Road", "Sampletown", "USA",
				0, string.Empty, string.Empty, string.Empty, SharedStrings.VALIDATION_CODE, SharedStrings.BACKUP_CODE);

			if (status != 0)
			{
				string msg = string.Format(SharedStrings.STATUS, status);

				switch (status)
				{
					case -2:
						msg = SharedStrings.DATABASE_INTEGRITY;
						break;
					case -1:
						msg = SharedStrings.INVALID_SERIAL_NUMBER;
						break;
					case -25000:
						msg = SharedStrings.INTERNAL_ERROR;
						break;
					case -25002:
						msg = SharedStrings.INVALID_SETUP;
						break;
					case -25009:
						msg = SharedStrings.EXECUTION_ERROR;
						break;
					case -3:
						return null;
					default:
						break;
				}

				throw new ServiceException(msg);
			}

			sncount = esc.GetSerialNumberCount();

			if (sncount == -1)
			{
				throw new ServiceException(SharedStrings.PURCHASE_OUT_OF_RANGE);
			}

			if (sncount == 0)
			{
				throw new ServiceException(SharedStrings.PURCHASE_NO_SERIAL_NUMBER);
			}

			// The purchase returned at least one serial number. Retrieve the entry
			// at the index given by the serial number count.
			serialNumber = esc.GetSerialNumber(sncount);

			if (serialNumber == string.Empty)
			{
				throw new ServiceException(SharedStrings.PURCHASE_INVALID_INDEX + sncount);
			}

			return serialNumber;
		}
		finally
		{
			esc = null;
		}
	}
	#endregion
}
#endregion ESellerLicensor implementation
