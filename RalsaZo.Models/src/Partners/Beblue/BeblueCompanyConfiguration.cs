/*
 * Per-company Beblue settings; note Enabled is a string, not a bool.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueCompanyConfiguration
    {
        public string StoreKey { get; set; }
        public int PaymentTypeID { get; set; }
        public string CPF { get; set; }
        public string Enabled { get; set; }
    }
}
