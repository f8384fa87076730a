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
    }
}
