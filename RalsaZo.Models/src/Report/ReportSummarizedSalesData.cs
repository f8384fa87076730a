/*
 * One flat sales row keyed by install, order, seller, item, grid, client and operator. It carries
 * origin, date, quantity, unit and total price and cost, margin, profitability, service, shipping,
 * discount, commission and tip fields. Every value is a plain settable property and no total is
 * computed here, so each holds whatever the source supplied.
 */
using System;

namespace RalsaZo.Models.Report
{
	public class ReportSummarizedSalesData
	{
        public int InstallID { get; set; }
        public int OrderID { get; set; }
        public int SellerID { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public int OrderOriginID { get; set; }
        public String OrderOrigin { get; set; }
        public DateTime OrderDate { get; set; }
        public int ClientID { get; set; }
        public decimal Quantity { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal TotalItemPrice { get; set; }
        public decimal ItemCost { get; set; }
        public decimal TotalItemCost { get; set; }
        public decimal ProfitMargin { get; set; }
        public decimal Profitability { get; set; }
        public decimal TotalService { get; set; }
        public int OperatorID { get; set; }
        public decimal Shipping { get; set; }
        public decimal GeneralDiscount { get; set; }
        public decimal GrossValue { get; set; }
        public decimal Commission { get; set; }
        /// <summary>
        /// Stored apart from Commission; no code here derives one from the other.
        /// </summary>
        public decimal CommissionPercentual { get; set; }
        /// <summary>
        /// Flag beside TipValue; nothing here forces TipValue to zero when InTip is false.
        /// </summary>
        public bool InTip { get; set; }
        public decimal TotalUnitPrice { get; set; }
        public decimal TipValue { get; set; }	
        public decimal SubTotal { get; set; }
    }
}
