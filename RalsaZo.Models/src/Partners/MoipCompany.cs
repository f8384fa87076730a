/*
 * Company section of an account request: names, opening date as a string, tax document, main
 * activity, phone, address and business segment, each nested object null until set.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipCompany
    {
        public string Name { get; set; }
        public string BusinessName { get; set; }
        public string OpeningDate { get; set; }
        public MoipTaxDocument TaxDocument { get; set; }
        public MoipMainActivity MainActivity { get; set; }
        public MoipPhone Phone { get; set; }
        public MoipAddress Address { get; set; }
        public MoipBusinessSegment BusinessSegment { get; set; }
    }
}
