namespace CyraRel.ZenvoVoHelper
{
    /// <summary>
    /// Resultado da consulta da nota na SEFAZ
    /// </summary>
    public class InquireResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Nullable, so a missing code stays distinct from 0.
        /// </summary>
        public int? Code { get; set; }

        public long InvoiceNumber { get; set; }

        public string Protocol { get; set; }

        public string SentXml { get; set; }

        public string ProtocolXml { get; set; }

        public CertificateInformation CertificateInformation { get; set; }
    }
}
