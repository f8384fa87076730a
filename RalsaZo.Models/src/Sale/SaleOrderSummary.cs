/*
 * Short sale order view: identifier, creation date, client name and value, with nullable billing
 * and delivery dates that stay null until set.
 */
using System;

namespace RalsaZo.Models.Sale
{
    public class SaleOrderSummary
    {
        public int SaleOrderID { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime? BillingDate { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public string ClientName { get; set; }

        public decimal Value { get; set; }
        
    }//SaleOrderSummary class
}//RalsaZo.Models.Sale namespace
