/*
 * Adds a CNPJ string to WhatsAppNotificationRecipientAttributes for an import-document
 * notification recipient.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    public class ImportDocumentRecipientAttributes : WhatsAppNotificationRecipientAttributes
    {
        public string CNPJ { get; set; }
    }
}
