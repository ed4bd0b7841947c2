// STAND-IN for the eSellerate licence and billing control (ESELLERATECONTROL350Lib). There is no
// vendor server here, so it always refuses: no serial number is valid, and every call that would
// reach the vendor answers -1 (no connection). Only a test's own call may set Accept.
namespace ESELLERATECONTROL350Lib
{
	public interface IeSeller
	{
		int SilentCheckForUpdate(string publisherID, string refNum, string previewCert, int options, string language);
		int Purchase(string publisherID, string refNum, string previewCert, string feedbackURL, string affiliateID,
			string couponID, int options, string language, string trackingID, string customerID, string activationID, string extra);
		int GetSerialNumberCount();
		string GetSerialNumber(int index);
		int ValidateSerialNumber(string serialNumber, string nameBasedKey, string extraDataKey, string publisherKey);
		int ValidateActivation(string publisherID, string activationID, string serialNumber);
		int ActivateSerialNumber(string publisherID, string activationID, string serialNumber, int options);
	}

	public class eSellerClass : IeSeller
	{
		/// <summary>
		/// For tests alone: makes ValidateSerialNumber and the activation calls accept.
		/// </summary>
		public static bool Accept = false;

		private const int NO_CONNECTION = -1;

		public int SilentCheckForUpdate(string publisherID, string refNum, string previewCert, int options, string language)
		{
			return NO_CONNECTION;
		}

		public int Purchase(string publisherID, string refNum, string previewCert, string feedbackURL, string affiliateID,
			string couponID, int options, string language, string trackingID, string customerID, string activationID, string extra)
		{
			return NO_CONNECTION;
		}

		public int GetSerialNumberCount()
		{
			return 0;
		}

		public string GetSerialNumber(int index)
		{
			return null;
		}

		public int ValidateSerialNumber(string serialNumber, string nameBasedKey, string extraDataKey, string publisherKey)
		{
			return Accept ? 1 : 0;
		}

		public int ValidateActivation(string publisherID, string activationID, string serialNumber)
		{
			return Accept ? 0 : NO_CONNECTION;
		}

		public int ActivateSerialNumber(string publisherID, string activationID, string serialNumber, int options)
		{
			return Accept ? 0 : NO_CONNECTION;
		}
	}
}
