/*
 * Holds one row of a paged work order list as a flat record with only auto-properties and no
 * behavior. It combines work order status and dates, client identity and tax document fields,
 * totals, four boolean flags and a list of invoices.
 */
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.WorkOrder;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.WorkOrder
{
   public class WorkOrderPagedListRecord
   {
      public int WorkOrderID { get; set; }
      public WorkOrderStatusEnum Status { get; set; }
      public DateTime IssueDate { get; set; }
      /// <summary>
      /// Unlike IssueDate, these five dates are nullable, so consumers must handle null.
      /// </summary>
      public DateTime? DoneDate { get; set; }
      public DateTime? BillingDate { get; set; }
      public DateTime? CancelDate { get; set; }
      public DateTime? StartDate { get; set; }
      public DateTime? EndDate { get; set; }
      public int ClientID { get; set; }
      public string OfficialName { get; set; }
      public PersonEntityTypesEnum PersonEntityType { get; set; }
      public string Cpf { get; set; }
      public string DocumentNumber { get; set; }
      public string Cnpj { get; set; }
      public string Ie { get; set; }
      public string Im { get; set; }
      public decimal Total { get; set; }
      /// <summary>
      /// Nullable while Total is not, so null is a distinct case from zero.
      /// </summary>
      public decimal? WorkOrderBalance { get; set; }
      public bool InNfe { get; set; }
      public bool InNfce { get; set; }
      public bool InCfe { get; set; }
      public bool InNFse { get; set; }
      public WorkOrderStatusFinancialEnum FinancialStatus { get; set; }
      /// <summary>
      /// Not initialized here, so it is null until assigned.
      /// </summary>
      public List<Invoice> InvoiceList { get; set; }
   }
}
