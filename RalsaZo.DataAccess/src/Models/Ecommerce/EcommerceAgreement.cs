/*
 * An agreement of one install, identified by its own ID and a type ID.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceAgreement
    {
        public int EcommerceAgreementID { get; set; }
        public int EcommerceAgreementTypeID { get; set; }
        public int InstallID { get; set; }
    }
}
