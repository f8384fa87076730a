/*
 * Row shape for a sales-by-discount listing: order origin, identifier, date and operator. It adds
 * order and discount totals plus gross, net, discount and devolution values, all kept as
 * independent decimals.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportSalesByDiscount
    {
        public string OrderOrigin { get; set; }

        public int OrderID { get; set; }

        public DateTime OrderDate { get; set; }

        public decimal TotalOrder { get; set; }

        public decimal TotalDiscount { get; set; }

        public int OperatorID { get; set; }

        public string Operator { get; set; }

        public decimal GrossSaleValue { get; set; }

        public decimal NetSaleValue { get; set; }

        public decimal DiscountValue { get; set; }
          
        public decimal DevolutionValue { get; set; }
    }
}
