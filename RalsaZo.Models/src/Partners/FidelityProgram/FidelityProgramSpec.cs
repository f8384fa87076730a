/*
 * Point records per coupon. ReceivedPointsItem ties a program, a coupon and a partner to decimal
 * received and distributed points, and keeps JsonResponse as raw text. ReceivedPointsTotals holds
 * a coupon count and a received-points total, and CompanyPartnerConfigValue pairs a value type id
 * with a decimal value.
 */
namespace RalsaZo.Models.Partners.FidelityProgram
{
    public class ReceivedPointsItem
    {
        public int FidelityProgramID { get; set; }
        public int CouponID { get; set; }
        public decimal ReceivedPoints { get; set; }
        public decimal DistributedPoints { get; set; }
        public int PartnerID { get; set; }
        public string JsonResponse { get; set; }
    }

    public class ReceivedPointsTotals
    {
        public int TotalCoupon { get; set; }
        public decimal TotalReceivedPoints { get; set; }
    }

    public class CompanyPartnerConfigValue
    {
        public int ValueTypeID { get; set; }
        public decimal ConfigValue { get; set; }
    }
}
