/*
 * Records one sale line: date, item description, quantity, unit value, sale total and payment
 * type.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    public class CompanyDataTransactionalItem
    {
        public DateTime Date { get; set; }
        public string ItemDescription { get; set; }
        public decimal TotalSale { get; set; }
        public decimal ValueItemUnit { get; set; }
        public int ItemQuantity { get; set; }
        public string PaymentType { get; set; }
    }
}
