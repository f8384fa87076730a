/*
 * A sale header with lists of items and payments. Items and Payments stay null until they are
 * assigned, and each child repeats CompanyID and SaleID.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Cielo
{
    public class CieloSale
    {
        public int CompanyID { get; set; }
        public int SaleID { get; set; }
        public DateTime SaleIssueDate { get; set; }
        public decimal SaleTotal { get; set; }

        public List<CieloSaleItem> Items { get; set; }

        public bool IsCanceled { get; set; }

        public List<CieloSalePayment> Payments { get; set; }
    }
}
