/*
 * Holds settings for one VTEX store link: seller and account identifiers, app key and domain,
 * flags for which shipping modes are on, and two day counts.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexB2cConfiguration
    {
        public string SellerID { get; set; }
        public string AccountName { get; set; }
        public string AppKey { get; set; }
        public string AppDomain { get; set; }
        public bool UsePickup { get; set; }
        public bool UseSedex { get; set; }
        public bool UsePac { get; set; }
        public bool UseCarrier { get; set; }
        public int WithdrawalDay { get; set; }    
        public int DayToPost { get; set; }
    }
}
