/*
 * Carries a transaction request with its type, provider, amount, operator and coupon details.
 */
namespace RalsaZo.Library.TEF.Models
{
    public class TEFRequest
    {
        public TEFTransactionType TransactionType { get; set; }
        public TEFTypeEnum TefType { get; set; }
        /// <summary>
        /// The amount is kept as text, not as a number.
        /// </summary>
        public string Value { get; set; }
        public string Operator { get; set; }
        public string CouponNumber { get; set; }
        public string CouponDate { get; set; }
    }
}
