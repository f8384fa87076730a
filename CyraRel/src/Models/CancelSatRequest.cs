/*
 * Cancellation request for a SAT document. It carries the NfseNumber, the invoice model, a
 * remote-desktop flag, the SAT signature, serial number and activation code, and the fiscal
 * invoice model.
 */
namespace CyraRel.Models
{
    public class CancelSatRequest : BaseRequest
    {
        public int NfseNumber { get; set; }

        public int InvoiceModel { get; set; }

        public bool UseRemoteDesktop { get; set; }

        public string SatSignature { get; set; }

        public string SatSerialNumber { get; set; }

        public string SatActivationCode { get; set; }

        public RalsaZo.Models.Fiscal.Invoice Invoice { get; set; }
    }
}
