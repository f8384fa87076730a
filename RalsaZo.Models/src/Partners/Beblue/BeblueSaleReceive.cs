/*
 * Beblue sale reply carrying a status and a PartnerTransaction. BeblueTransaction holds the same
 * type under a lower-case property name, so default serialization writes a differently cased key.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueSaleReceive
    {
        public string SaleId { get; set; }
        public string Status { get; set; }
        public PartnerTransaction PartnerTransaction { get; set; }
    }

    public class BeblueTransaction
    {
        public PartnerTransaction partnerTransaction { get; set; }
    }
}
