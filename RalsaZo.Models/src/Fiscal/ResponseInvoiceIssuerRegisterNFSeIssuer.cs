/*
 * Returns an NFS-e issuer registration: success, error text, token, empAK and cryptKey.
 */
namespace RalsaZo.Models.Fiscal
{
    public class ResponseInvoiceIssuerRegisterNFSeIssuer
    {
        public bool success { get; set; }

        public string errorMessage { get; set; }

        public string token { get; set; }

        public string empAK { get; set; }

        public string cryptKey { get; set; }
    }
}
