/*
 * Holds the text blocks of a printed coupon, from the company header through seller, client,
 * items, totals and payments. Every property is a string, so numbers, dates and lists are
 * formatted before they are set, and the class does no layout itself.
 */
namespace RalsaZo.Models.Pos
{
    public class CouponPrintable
    {
        public string CompanyOfficialName { get; set; }
        public string CompanyCnpj { get; set; }
        public string CompanyIe { get; set; }
        public string CompanyAddressFirstPart { get; set; }
        public string CompanyAddressSecondPart { get; set; }
        public string CompanyPhone { get; set; }
        public string CouponTitle { get; set; }
        public string CouponID { get; set; }
        public string CouponOfflineID { get; set; }
        public string CouponDate { get; set; }
        public string CouponDescount { get; set; }
        public string Seller { get; set; }
        public string Client { get; set; }
        public string ItemHead { get; set; }
        /// <summary>
        /// Items is one string, not a list, so all item lines are joined before assignment.
        /// </summary>
        public string Items { get; set; }
        public string ItemsTotalAmount { get; set; }
        public string ItemsTotalValue { get; set; }
        public string Subtotal { get; set; }
        public string TotalValue { get; set; }
        public string PaymentsTitle { get; set; }
        public string Payments { get; set; }
        public string Exchanges { get; set; }
        public string Separator { get; set; }
        public string ComeBackTitle { get; set; }
    }
}
