/*
 * Adds three strings, Chave_de_acesso, Emitente and DocumentoFiscal, to
 * WhatsAppNotificationRecipientAttributes for an invoice-sharing recipient.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    public class ShareInvoiceRecipientAttributes : WhatsAppNotificationRecipientAttributes
    {
        public string Chave_de_acesso { get; set; }
        public string Emitente { get; set; }
        public string DocumentoFiscal { get; set; }
    }

}
