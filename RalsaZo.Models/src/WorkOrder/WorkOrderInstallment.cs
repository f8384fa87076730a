/*
 * One installment of a work order, linked back by WorkOrderID. It holds due date, value and
 * balance, and its number within the count. Payment type and condition are each kept as an id plus
 * an object. Protest options sit beside an optional billet, partner transaction and event.
 */
using System;
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.WorkOrder
{
    public class WorkOrderInstallment
    {
        public int WorkOrderInstallmentID { get; set; }
        public int WorkOrderID { get; set; }
        public DateTime Date { get; set; }
        public decimal Value { get; set; }
        public int PaymentTypeID { get; set; }
        public PaymentType PaymentType { get; set; }
        public decimal WorkOrderValue { get; set; }
        public int InstallmentNumber { get; set; }
        public int InstallmentCount { get; set; }
        public string Description { get; set; }
        public int PaymentConditionID { get; set; }
        public PaymentCondition PaymentCondition { get; set; }
        /// <summary>
        /// Typed as a nullable long, not System.Guid.
        /// </summary>
        public long? PaymentGuid { get; set; }
        public bool IsAccepted { get; set; }
        public bool ToProtest { get; set; }
        public int? DaysToProtest { get; set; }
        public decimal Balance { get; set; }
        public DateTime? LastPaymentDate { get; set; }
        public Billet Billet { get; set; }
        public RalsaZo.Models.Partners.PartnerTransaction PartnerTransaction { get; set; }
        public int? EventID { get; set; }
    }
}
