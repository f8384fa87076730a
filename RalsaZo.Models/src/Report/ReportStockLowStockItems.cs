/*
 * One report row with barcode and product text and with cost, price, stock, average and minimum as
 * decimals.
 */
using System;

namespace RalsaZo.Models.Report
{
	public class ReportStockLowStockItems
	{
		public String Barcode { get; set; }
		public String Product { get; set; }
		public Decimal Cost { get; set; }
		public Decimal Price { get; set; }
		public Decimal Stock { get; set; }
		public Decimal Average { get; set; }
		public Decimal Minimum { get; set; }
	}
}
