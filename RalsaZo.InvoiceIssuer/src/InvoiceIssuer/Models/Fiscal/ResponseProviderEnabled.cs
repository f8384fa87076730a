/*
 * Carries an integer enabled value and a provider name for each of NFe, NFCe and NFSe, with no
 * logic.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class ResponseProviderEnabled
    {
        /// <summary>
        /// The enabled values are ints rather than bools, and no range is checked here.
        /// </summary>
        public int nfeProviderEnabled { get; set; }
        public string nfeProviderName { get; set; }
        public int nfceProviderEnabled { get; set; }
        public string nfceProviderName { get; set; }
        public int nfseProviderEnabled { get; set; }
        public string nfseProviderName { get; set; }
    }
}
