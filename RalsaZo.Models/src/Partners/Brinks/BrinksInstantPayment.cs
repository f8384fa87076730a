/*
 * Holds two plain shapes. The first is a person identified by name, document type and number. The
 * second is a client indication with CPF, e-mail, name and phone, plus e-mail and SMS consent
 * flags that default to false.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class BrinksPaymentPersonIdentification
    {
        public string name { get; set; }
        public string documentType { get; set; }
        public string documentNumber { get; set; }
    }

    public class BrinksNaturalPersonIndication
    {

        public string ClientCPF { get; set; }
        public string ClientEmail { get; set; }
        public string ClientName { get; set; }
        public string ClientPhoneNumber { get; set; }
        public bool EmailAllowed { get; set; }
        public bool SmsAllowed { get; set; }
    }
}
