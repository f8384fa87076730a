/*
 * Row shape for one order in a sales-by-period listing. It combines order, client, operator and
 * seller identity with price, cost, margin, service, product, shipping, discount and gross
 * figures, plus invoice data.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportSalesByPeriod
    {
        public int OrderID { get; set; }

        public string OrderOrigin { get; set; }

        public int ClientID { get; set; }

        public string Client { get; set; }

        public DateTime OrderDate { get; set; }

        public decimal AveragePrice { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal AverageCost { get; set; }

        public decimal TotalCost { get; set; }

        public decimal ProfitMargin { get; set; }

        public decimal Profitability { get; set; }

        public decimal TotalService { get; set; }

        public decimal TotalProducts { get; set; }

        public string Operator { get; set; }

        public string Seller { get; set; }

        public decimal Shipping { get; set; }

        public decimal Discount { get; set; }

        public decimal GrossValue { get; set; }

        public string DeliveryTypeName { get; set; }

        /// <summary>
        /// InvoiceNumber is a non-nullable long, so an order with no invoice reads as 0, while
        /// InvoiceModel can stay null.
        /// </summary>
        public long InvoiceNumber { get; set; }

        public string InvoiceModel { get; set; }
    }//ReportSalesByPeriod
}//RalsaZo.Models.Report namespace
