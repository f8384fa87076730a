/*
 * Holds offer, installment and user IP, with no JSON key mapping.
 */
namespace RalsaZo.Models.Partners.IziCredito
{
    public class IziCreditoProcess
    {
        public string Offer_id { get; set; }
        public string Installment_id { get; set; }
        public string User_ip { get; set; }
    }
}
