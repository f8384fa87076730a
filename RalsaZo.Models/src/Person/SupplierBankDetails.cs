/*
 * Holds a supplier's bank account: a BankID plus a Bank object, and agency and account numbers
 * with their check digits as strings.
 */
namespace RalsaZo.Models.Person
{
    public class SupplierBankDetails
    {
        public int SupplierBankDetailsID { get; set; }
        public int SupplierID { get; set; }
        /// <summary>
        /// BankID and Bank are set separately, and nothing here keeps them in step.
        /// </summary>
        public int BankID { get; set; }
        public RalsaZo.Models.Financial.Bank Bank { get; set; }
        public string AgencyNumber { get; set; }
        public string AgencyDigit { get; set; }
        public string AccountNumber { get; set; }
        public string AccountDigit { get; set; }
    }
}
