/*
 * Plain data record tying a campaign to an order and an install, with the ad's date and name, a
 * contracted daily amount and number of days, an amount and a taxes-and-fees value.
 */
using System;

namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class CampaignOrderPayment
    {
        public int CampaignOrderID { get; set; }
        public long CampaignID { get; set; }
        public int OrderID { get; set; }
        public int InstallID { get; set; }
        public DateTime AdDate { get; set; }
        public string AdName { get; set; }
        public decimal DailyContractedAmount { get; set; }
        public int NumberDaysContracted { get; set; }
        public decimal Amount { get; set; }
        public decimal ValueTaxesFees { get; set; }
    }
}
