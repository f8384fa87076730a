/*
 * Records one seller commission entry tied to an employee and, through nullable identifiers, to a
 * coupon, a sale order and a closing. The matching summary and employee objects sit beside those
 * identifiers without being kept in step with them.
 */
using System;

namespace RalsaZo.Models.Sale
{
    public class SellerCommission
    {
        public int SellerCommissionID { get; set; }

        public int CommissionType { get; set; }

        public int EmployeeID { get; set; }

        /// <summary>
        /// The nullable closing identifier and ClosingDate let an entry exist without a closing.
        /// </summary>
        public int? SellerCommissionClosingID { get; set; }

        public int? CouponID { get; set; }

        public int? SaleOrderID { get; set; }

        public RalsaZo.Models.Pos.CouponSummary CouponSummary { get; set; }

        public SaleOrderSummary SaleOrderSummary { get; set; }

        public SellerCommissionClosing SellerCommissionClosing { get; set; }

        public RalsaZo.Models.Person.Employee EmployeeObj { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime? ClosingDate { get; set; }

        public string Observation { get; set; }

        public string Employee { get; set; }

        public decimal SaleValue { get; set; }

        public decimal Commission { get; set; }

        public decimal CommissionValue { get; set; }

    }//SellerCommission
}//RalsaZo.Models.Sale
