/*
 * Plain invoice data holder; Date is nullable, so an unset date stays null, not DateTime.MinValue.
 */
using System;

namespace RalsaZo.Models.Carrier
{
    public class Invoice
    {
        public long Number { get; set; }
        public string Key { get; set; }
        public string Serie { get; set; }
        public double TotalValue { get; set; }
        public double TotalProductsValue { get; set; }
        public DateTime? Date { get; set; }
    }
}
