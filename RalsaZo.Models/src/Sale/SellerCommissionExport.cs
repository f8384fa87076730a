/*
 * Flat export form of a seller commission without nested objects. It holds identifiers, employee
 * name, sale value, commission and its value, issue date, a nullable closing date and an
 * observation.
 */
using System;

namespace RalsaZo.Models.Sale
{
    public class SellerCommissionExport
    {
        public int SellerCommissionID { get; set; }

        public int EmployeeID { get; set; }

        public string Employee { get; set; }

        public decimal SaleValue { get; set; }

        public decimal CommissionValue { get; set; }

        public decimal Commission { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime? ClosingDate { get; set; }

        public string Observation { get; set; }
    }//SellerCommissionExport class
}//RalsaZo.Models.Sale namespace
