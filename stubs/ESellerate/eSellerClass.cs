// Stands in for the eSellerate 3.50 licensing control (COM class ESELLERATECONTROL350Lib.eSellerClass) and the
// vendor's activation and purchase servers behind it. It is a licence server that refuses: every serial number
// and every activation is refused, and every purchase ends unpaid, so no serial number is ever handed out.
// Nothing outside a test's own code (no start switch, setting, file, date or environment variable) changes that.
namespace ESELLERATECONTROL350Lib
{
	/// <summary>
	/// The licensing control: validates and activates serial numbers and runs purchases.
	/// </summary>
	public class eSellerClass
	{
		/// <summary>The answer to a serial number or an activation: the serial number is not valid.</summary>
		private const int Refused = -1;

		/// <summary>The answer to a purchase: the buyer left without paying.</summary>
		private const int Unpaid = -3;

		/// <summary>Checks a serial number against the product: negative when it is not valid.</summary>
		public int ValidateSerialNumber(string serialNumber, string nameBasedKey, string extraDataKey, string productId)
		{
			return Refused;
		}

		/// <summary>Checks the activation kept on this machine for a serial number: 0 when it is activated.</summary>
		public int ValidateActivation(string productId, string unlockCode, string serialNumber)
		{
			return Refused;
		}

		/// <summary>Asks the activation server to activate a serial number on this machine: 0 when it did.</summary>
		public int ActivateSerialNumber(string productId, string unlockCode, string serialNumber, int connect)
		{
			return Refused;
		}

		/// <summary>Runs a purchase: 0 when it was paid, -3 when it ended without payment.</summary>
		public int Purchase(string productId, string unlockCode, string company, string address, string city,
			string country, int quantity, string coupon, string email, string phone, string validationCode, string backupCode)
		{
			return Unpaid;
		}

		/// <summary>How many serial numbers the last purchase bought.</summary>
		public int GetSerialNumberCount()
		{
			return 0;
		}

		/// <summary>The serial number bought at a position (1-based) of the last purchase; empty when there is none.</summary>
		public string GetSerialNumber(int index)
		{
			return string.Empty;
		}
	}
}
