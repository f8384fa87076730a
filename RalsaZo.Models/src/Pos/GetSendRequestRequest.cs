/*
 * Supplies invoice JSON, a certificate hash, two QR code token fields and a SAT signature for
 * building a send request.
 */
namespace RalsaZo.Models.Pos
{
    public class GetSendRequestRequest
    {
        public string CertificateHash { get; set; }
        public string InvoiceJson { get; set; }
        public string QRCodeNfceTokenCsc { get; set; }
        public string QRCodeNfceTokenID { get; set; }
        public string SatSignature { get; set; }
    }
}
