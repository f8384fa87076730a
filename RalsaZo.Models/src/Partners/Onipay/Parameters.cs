namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Specific transaction parameters
    /// </summary>
    public class ExtraTransactionParameter
    {
        /// <summary>
        /// <para>2003: Pre-processing data</para>
        /// <para>4009: Free format</para>
        /// <para>4010: Late interest</para>
        /// <para>4013: Origin branch</para>
        /// <para>4014: Origin account</para>
        /// <para>4015: Encrypted origin account</para>
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// Integer value
        /// </summary>
        public int value { get; set; }

        /// <summary>
        /// Text-type value
        /// </summary>
        public string valueText { get; set; }
    }

    /// <summary>
    /// Bank Account
    /// </summary>
    public class BankAccount
    {
        /// <summary>
        /// Branch or branch number for the company's Bank Account
        /// </summary>
        public string branchNumber { get; set; }

        /// <summary>
        /// Branch verification digit number
        /// </summary>
        public string branchDigit { get; set; }

        /// <summary>
        /// Bank Account Number
        /// </summary>
        public string accountNumber { get; set; }

        /// <summary>
        /// Bank Account Verification Number
        /// </summary>
        public string accountNumberDigit { get; set; }

        /// <summary>
        /// Bank internal wallet
        /// </summary>
        public string accountWallet { get; set; }

        /// <summary>
        /// Integration code with the bank
        /// </summary>
        public string bankErpId { get; set; }

        /// <summary>
        /// <para>0: Corrente</para>
        /// <para>1: Poupança</para>
        /// <para>2: Pagamento</para>
        /// </summary>
        public int accountType { get; set; }

        /// <summary>
        /// <para>0: Account credit</para>
        /// <para>1: Account credit and charging</para>
        /// </summary>
        public int accountRelationType { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public string agreement { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public string vat_number { get; set; }

        /// <summary>
        /// Deprecated
        /// </summary>
        public string account_name { get; set; }
    }
}
