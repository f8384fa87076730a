/*
 * Models for a WhatsApp notification call. An auth response adds SOAP and REST instance URLs to
 * AuthResponse. A request names a definition key and lists recipients, each with a contact key, a
 * destination and Nome and CNPJ attributes. A response returns a request id, an int error code and
 * one message key per entry.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor.BrabedorBR
{
    
    public class WhatsAppNotificationAuthResponse : AuthResponse
    {
        public string soap_instance_url { get; set; }
        public string rest_instance_url { get; set; }

    }

    public class WhatsAppNotificationRequest
    {
        public string definitionKey { get; set; }
        public List<WhatsAppNotificationRecipient> recipients { get; set; }

        /// <summary>
        /// Presets definitionKey to a fixed value and starts recipients as an empty list, so
        /// recipients can be added without a null check.
        /// </summary>
        public WhatsAppNotificationRequest()
        {
            definitionKey = "1_1_cg_fin_transnfe_javaweb_whats";
            recipients = new List<WhatsAppNotificationRecipient>();
        }
    }

    public class WhatsAppNotificationRecipient
    {
        public string contactKey { get; set; }
        public string to { get; set; }
        public WhatsAppNotificationRecipientAttributes attributes { get; set; }
    }

    public class WhatsAppNotificationRecipientAttributes
    {
        public string Nome { get; set; }
        public string CNPJ { get; set; }
    }


    public class WhatsAppNotificationResponse
    {
        public string requestId { get; set; }
        /// <summary>
        /// errorcode is a plain int, so it reads 0 whenever it is not filled in.
        /// </summary>
        public int errorcode { get; set; }
        public List<WhatsAppNotificationResponseData> responses { get; set; }
    }

    public class WhatsAppNotificationResponseData
    {
        public string messageKey { get; set; }
    }
}
