/*
 * Plain data types for DDA account identification and billets. An account is given as four ints. A
 * billet carries its beneficiary and calculated values, and a billet-info variant carries a
 * Situation string instead of a beneficiary. Both billet types reuse the same calculated-values
 * shape.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public class DDAAccount
    {
        /// <summary>
        /// Bank, branch, account and digit are ints here, whereas the API request types keep them
        /// as strings, so leading zeros are not kept.
        /// </summary>
        public int Bank { get; set; }
        public int BankBranch { get; set; }
        public int Account { get; set; }
        public int AccountDigit { get; set; }
    }

    public class DDABillet
    {
        public DDABilletBeneficiary Beneficiary { get; set; }
        public string Barcode { get; set; }
        public string DigitableLine { get; set; }
        public string DueDate { get; set; }
        /// <summary>
        /// PrincipalValue is a decimal, while every field in CalculatedValues is an int.
        /// </summary>
        public decimal PrincipalValue { get; set; }
        public DDABilletCalculatedValues CalculatedValues { get; set; }
    }

    public class DDABilletBeneficiary
    {
        public string Name { get; set; }
        public string TradeName { get; set; }
        public string TaxNumber { get; set; }
    }

    public class DDABilletCalculatedValues
    {
        /// <summary>
        /// All five values are ints, so they hold whole numbers only. FinalValue is stored as given
        /// and is not derived here from the other four.
        /// </summary>
        public int InterestValue { get; set; }
        public int FineValue { get; set; }
        public int DiscountValue { get; set; }
        public int RebateValue { get; set; }
        public int FinalValue { get; set; }
    }

    public class DDABilletInfo
    {
        public string Barcode { get; set; }
        public string DigitableLine { get; set; }
        public string DueDate { get; set; }
        public decimal PrincipalValue { get; set; }
        public string Situation { get; set; }
        public DDABilletCalculatedValues CalculatedValues { get; set; }
    }
}
