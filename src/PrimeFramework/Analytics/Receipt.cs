/*
 * Plain data classes whose public fields JsonUtility fills when parsing a store receipt and its
 * Android payload; field names must match the JSON keys.
 */
namespace PrimeFramework.Analytics
{
    /// <summary>
    /// レシート.
    /// </summary>
    public class Receipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;

        public Receipt()
        {
            // Defaults every field to an empty string instead of null.
            Store = TransactionID = Payload = string.Empty;
        }

        public Receipt(string store, string transactionID, string payload)
        {
            Store = store;
            TransactionID = transactionID;
            Payload = payload;
        }
    }

    /// <summary>
    /// Androidのレシートに含まれるPayload.
    /// </summary>
    public class PayloadAndroid
    {
        /// <summary>
        /// Lower-case names match the keys inside the payload JSON.
        /// </summary>
        public string json;
        public string signature;

        public PayloadAndroid()
        {
            json = signature = string.Empty;
        }

        public PayloadAndroid(string _json, string _signature)
        {
            json = _json;
            signature = _signature;
        }
    }
}
