/*
 * Carries bank account data as plain strings between the form and BankAccount, and its constructor
 * reverses BankAccount's conversion.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class BankAccountViewModel
    {
        public BankAccountViewModel() { }

        /// <summary>
        /// CpfCnpjHolder comes back as the text of the number, so an unset holder shows as "0" and
        /// leading zeros are lost. Status is not copied.
        /// </summary>
        public BankAccountViewModel(BankAccount _bank)
        {
            CpfCnpjHolder = _bank.CpfCnpjHolder.ToString();
            HolderName = _bank.HolderName;
            BankID = _bank.BankID;
            AccountNumber = _bank.AccountNumber;
            AccountDigit = _bank.AccountDigit;
            AgencyNumber = _bank.AgencyNumber;
            AgencyDigit = _bank.AgencyDigit;
            Observation = _bank.Observation;
            FileID = _bank.FileID;
        }

        public string CpfCnpjHolder { get; set; }
        public string HolderName { get; set; }
        public string BankID { get; set; }
        public string AccountNumber { get; set; }
        public string AccountDigit { get; set; }
        public string AgencyNumber { get; set; }
        public string AgencyDigit { get; set; }
        public string Observation { get; set; }
        public string FileID { get; set; }


        /// <summary>
        /// Neither constructor fills this field, and it has no counterpart in BankAccount.
        /// </summary>
        public string S3FileUrl { get; set; }

    }
}
