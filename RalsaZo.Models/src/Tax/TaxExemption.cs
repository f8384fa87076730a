/*
 * Links a tax CST code to a numeric reason code, the reason text and an exemption ID.
 */
namespace RalsaZo.Models.Tax
{
    public class TaxExemption
    {
        public string TaxCstCode { get; set; }
        public int ReasonCode { get; set; }
        public string Reason { get; set; }
        public int TaxExemptionID { get; set; }
    }
}
