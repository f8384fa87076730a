/*
 * Row shape pairing a payment type and condition with a decimal total.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSaleByPaymentType
    {
        public string PaymentType { get; set; }

        public string PaymentCondition { get; set; }

        public decimal Total { get; set; }
    }//ReportSaleByPaymentType


}//NameSpace
