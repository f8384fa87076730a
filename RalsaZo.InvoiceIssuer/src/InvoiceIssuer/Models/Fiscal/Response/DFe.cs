namespace RalsaZo.InvoiceIssuer.Models.Fiscal.Response
{
    public class DFe
    {
        /// <summary>
        /// Número da NSU do documento.
        /// </summary>
        public string nsu { get; set; }

        /// <summary>
        /// Raw document XML as returned in the response.
        /// </summary>
        public string xml { get; set; }

        public string invoiceKey { get; set; }

        public string total { get; set; }

        public string key { get; set; }

        /// <summary>
        /// company or owner of invoice
        /// </summary>
        public object issuer { get; set; }

        public string issuerDate { get; set; }
    }
}
