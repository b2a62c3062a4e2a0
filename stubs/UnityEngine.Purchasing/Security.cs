// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): no store keys, so it always refuses.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    /// <summary>Local receipt validator; with no key data every Validate throws IAPSecurityException.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt)) throw new IAPSecurityException("Receipt is empty");
            throw new IAPSecurityException("No store key data to verify the receipt");
        }
    }

    /// <summary>Obfuscated Google Play key: none here.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Obfuscated Apple root certificate: none here.</summary>
    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
