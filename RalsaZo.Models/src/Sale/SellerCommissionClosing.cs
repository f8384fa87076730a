/*
 * Groups commission entries under one closing with a description, date, total and event
 * identifier. The list starts null, and TotalValue is not summed from it.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    public class SellerCommissionClosing
    {
        public int SellerCommissionClosingID { get; set; }

        public string Description { get; set; }

        public DateTime ClosingDate { get; set; }

        public decimal TotalValue { get; set; }

        public int FinancialEventID { get; set; }

        public List<SellerCommission> SellerCommissionList { get; set; }
    }//SellerCommissionClosing class
}//RalsaZo.Models.Sale namespace
