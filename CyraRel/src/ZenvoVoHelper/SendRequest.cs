using RalsaZo.InvoiceIssuer.Models.Fiscal;

namespace CyraRel.ZenvoVoHelper
{
    /// <summary>
    /// Pedido de emissão enviado pelo ERP (SendRequest.ZenvoVoSendRequest em JSON)
    /// </summary>
    public class SendRequest
    {
        public RequestInvoice requestInvoice { get; set; }

        public string SatSignature { get; set; }

        public int? InvoiceID { get; set; }
    }
}
