/*
 * Groups the parts of a payment record: debtor, payer and receiver details, discount, fine,
 * interest and rebate rules, and a set of calculated amounts. Each rule class pairs a mode string
 * with a decimal value. Every money field is decimal, so amounts keep exact decimal digits.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank
{
    public class Debtorinformation
    {
        public string documentNumber { get; set; }
        public string name { get; set; }
        public string profile { get; set; }
    }

    /// <summary>
    /// A Discount carries a list of fixed-date tiers plus a discountMode, and since no constructor
    /// creates the list it is null until assigned.
    /// </summary>
    public class Discount
    {
        public List<DiscountFixedDate> discountFixedDates { get; set; }
        public string discountMode { get; set; }
    }

    public class DiscountFixedDate
    {
        public decimal discountValue { get; set; }
        /// <summary>
        /// expirationDate is text, so no date parsing or ordering of tiers happens here.
        /// </summary>
        public string expirationDate { get; set; }
    }

    public class Fine
    {
        public string fineMode { get; set; }
        public decimal fineValue { get; set; }
    }

    public class Interest
    {
        public string interestMode { get; set; }
        public decimal interestValue { get; set; }
    }

    public class Rebate
    {
        public string rebateMode { get; set; }
        public decimal rebateValue { get; set; }
    }

    /// <summary>
    /// These amounts are stored, not derived: setting originalValue to 100 and fineAmount to 2
    /// leaves paymentAmount as it was.
    /// </summary>
    public class Dynamicpaymentcalculatedvalues
    {
        public decimal discountAmount { get; set; }
        public decimal fineAmount { get; set; }
        public decimal interestAmount { get; set; }
        public decimal originalValue { get; set; }
        public decimal paymentAmount { get; set; }
        public decimal rebateValue { get; set; }
    }

    public class Payerinformation
    {
        public string bankName { get; set; }
        public string companyName { get; set; }
        public string documentNumber { get; set; }
    }

    public class Receiverinformation
    {
        public string bankName { get; set; }
        public string documentNumber { get; set; }
        public string receiptName { get; set; }
    }
}
