/*
 * Holds what a utility bill lookup returns: the agreement id and initials, a decimal amount, the
 * bar code, digitable line and febraban code, a segment, a type, a name, and the city and state.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class UtilityCompanySlipData
    {
        public string agreementId { get; set; }
        public decimal amount { get; set; }
        public string barCode { get; set; }
        public string city { get; set; }
        public string digitableLine { get; set; }
        public string febrabanCode { get; set; }
        public string initialsAgreement { get; set; }
        public string name { get; set; }
        public string segment { get; set; }
        public string state { get; set; }
        public string type { get; set; }
    }
}
