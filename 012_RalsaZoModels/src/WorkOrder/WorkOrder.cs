using System;
using System.Collections.Generic;
using RalsaZo.Models.Person;

namespace RalsaZo.Models.WorkOrder
{
    public class WorkOrder
    {
        public int WorkOrderID { get; set; }
        public DateTime IssueDate { get; set; }
        public decimal Total { get; set; }
        public decimal Discount { get; set; }
        public decimal GeneralTaxes { get; set; }
        public int ClientID { get; set; }
        public Client Client { get; set; }
        public int? ClientAddressID { get; set; }
        public ClientAddress ClientAddress { get; set; }
        public string Observation { get; set; }
        public List<WorkOrderInstallment> Installments { get; set; }
        public List<WorkOrderItem> Items { get; set; }
    }
}
