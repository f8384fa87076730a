/*
 * Holds the text blocks of a printed point-of-sale coupon as strings, so all formatting happens
 * before the properties are set. It has the same property names and types as CouponPrintable but
 * is a distinct type with no shared base. One cannot be assigned to the other, so values must be
 * copied across property by property.
 */
namespace RalsaZo.Models.Pos
{
    public class PosCouponPrintable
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
