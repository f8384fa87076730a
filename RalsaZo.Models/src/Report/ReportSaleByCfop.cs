/*
 * Row shape for sales grouped by CFOP code and product. It holds quantity, average price,
 * discount, total and five separate tax values as decimals, and computes no totals itself.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSaleByCfop
    {
        public string CfopCode { get; set; }

        public string ProductName { get; set; }

        public decimal Quantity { get; set; }

        public decimal AverangePrice { get; set; }

        public decimal Discount { get; set; }

        public decimal Total { get; set; }

        public decimal IcmsValueTax { get; set; }

        public decimal PisValueTax { get; set; }

        public decimal CofinsValueTax { get; set; }

        public decimal IpiValueTax { get; set; }

        public decimal IiValueTax { get; set; }
    }//ReportSaleByCfop
}//RalsaZo.Models.Report namespace
