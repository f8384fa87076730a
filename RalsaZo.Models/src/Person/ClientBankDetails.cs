/*
 * Holds one bank account of a client, keyed by ClientID and BankID, with agency and account
 * numbers and their digits kept as separate strings.
 */
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Person
{
    public class ClientBankDetails
    {
        public int ClientBankDetailsID { get; set; }
        public int ClientID { get; set; }
        public int BankID { get; set; }
        public string AgencyNumber { get; set; }
        public string AgencyDigit { get; set; }
        public string AccountNumber { get; set; }
        public string AccountDigit { get; set; }

        public Bank Bank { get; set; }
    }
}
