// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): there are no store keys here, so every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException()
		{
		}

		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public interface IPurchaseReceipt
	{
		string transactionID { get; }
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	// The obfuscated Google Play public key that Unity IAP generates into a project; none was generated here.
	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	// The obfuscated Apple root certificate that Unity IAP generates into a project; none was generated here.
	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class CrossPlatformValidator
	{
		readonly string appBundleId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			this.appBundleId = appBundleId;
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			Debug.Log("[UnityIAP] receipt for " + appBundleId + " refused, no store keys to validate it");
			throw new IAPSecurityException("No store keys: the receipt cannot be validated");
		}
	}
}
