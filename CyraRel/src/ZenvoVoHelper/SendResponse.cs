namespace CyraRel.ZenvoVoHelper
{
    /// <summary>
    /// Resultado da emissão devolvido ao ERP (SendResponse.ZenvoVoSendResponse em JSON)
    /// </summary>
    public class SendResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Nullable, so a missing code stays distinct from 0.
        /// </summary>
        public int? Code { get; set; }

        public string InvoiceKey { get; set; }

        public long InvoiceNumber { get; set; }

        public string Protocol { get; set; }

        public string QRCode { get; set; }

        public string SentXml { get; set; }

        public string ReceivedXml { get; set; }

        public CertificateInformation CertificateInformation { get; set; }

        /// <summary>
        /// This nests the result of the inquiry that goes with the send, when one was made.
        /// </summary>
        public InquireResponse InquireResponse { get; set; }
    }
}
