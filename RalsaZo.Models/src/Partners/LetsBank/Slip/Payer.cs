/*
 * Holds the payer of a registered slip, as sent inside BankSlipRegisterRequest: name, document,
 * type, contact and address fields, all held as strings. It matches the billet notification's
 * payer, but adds bankSlipMarketingMessage.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class Payer
    {
        public string address { get; set; }
        public string addressComplement { get; set; }
        public string addressNumber { get; set; }
        public string bankSlipMarketingMessage { get; set; }
        public string city { get; set; }
        public string cnpjCpf { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string neighborhood { get; set; }
        public string phone { get; set; }
        public string state { get; set; }
        public string type { get; set; }
        public string zipcode { get; set; }
    }
}
