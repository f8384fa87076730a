/*
 * Reports a provider check: success, error text, and for NF-e, NFC-e, CF-e and NFS-e an int flag
 * with the provider name.
 */
namespace RalsaZo.Models.Fiscal
{
    public class ResponseInvoiceIssuerCheckProviderEnabled
    {
        public bool success { get; set; }

        public string errorMessage { get; set; }

        /// <summary>
        /// The enabled fields are ints, not bools.
        /// </summary>
        public int nfeProviderEnabled { get; set; }

        public string nfeProviderName { get; set; }

        public int nfceProviderEnabled { get; set; }

        public string nfceProviderName { get; set; }

        public int cfeProviderEnabled { get; set; }

        public string cfeProviderName { get; set; }

        public int nfseProviderEnabled { get; set; }

        public string nfseProviderName { get; set; }
    }
}
