/*
 * Carries a notification contact's email, phone, CPF, name and CNPJ, with two flags that record
 * whether the email and the WhatsApp message were sent.
 */
namespace RalsaZo.Models.Partners.Brabedor
{
    public class BrabedorNotificationInfo
    {
        public string NotificationEmail { get; set; }

        public string NotificationPhone { get; set; }

        public string NotificationCPF { get; set; }

        public string NotificationName { get; set; }

        public string NotificationCNPJ { get; set; }

        public bool NotificationEmailSent { get; set; }

        public bool NotificationWhatsAppSent { get; set; }
    }
}
