/*
 * Holds a cancel call's outcome, which Converter.CancelResponseToResponseInvoiceIssuer maps into
 * ResponseInvoiceIssuer.
 */
namespace RalsaZo.Utils.ZenvoVoHelper
{
    public class CancelResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string SentXml { get; set; }
        public string SentXmlUrl { get; set; }
        public string ReceivedXml { get; set; }
    }
}
