/*
 * Models a work order as plain data. It holds the issue date and status dates, decimal money
 * totals, and the client, address and seller. It also holds installments, items, issued invoices
 * and one flag per fiscal document kind. Related objects are held twice, as an id and as a
 * navigation object: ClientID and Client, SellerID and Seller, ClientAddressID and ClientAddress.
 * This class never keeps the two in step.
 */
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
        /// <summary>
        /// Nullable, so a work order can exist without an address, whereas ClientID is a plain int
        /// that defaults to 0.
        /// </summary>
        public int? ClientAddressID { get; set; }
        public ClientAddress ClientAddress { get; set; }
        public string Observation { get; set; }
        public List<WorkOrderInstallment> Installments { get; set; }
        public List<WorkOrderItem> Items { get; set; }
        public WorkOrderStatusEnum Status { get; set; }
        public DateTime? DoneDate { get; set; }
        public DateTime? BillingDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Nullable, unlike the other money fields, which default to 0.
        /// </summary>
        public decimal? WorkOrderBalance { get; set; }
        public bool InNfe { get; set; }
        public bool InNfce { get; set; }
        public bool InCfe { get; set; }
        public bool InNFse { get; set; }
        public WorkOrderStatusFinancialEnum FinancialStatus { get; set; }
        public List<RalsaZo.Models.Fiscal.Invoice> InvoiceList { get; set; }
        public decimal Subtotal { get; set; }
        public decimal GeneralDiscount { get; set; }
        public decimal GeneralDiscountPercentage { get; set; }
        public decimal Exchange { get; set; }
        public int FinancialOrigin { get; set; }
        public string NfeObservation { get; set; }
        public string NfseObservation { get; set; }
        public string NfceObservation { get; set; }
        public int? SellerID { get; set; }
        public Employee Seller { get; set; }
        public bool? NoClient { get; set; }
        public string ClientCode { get; set; }
        public int? GuaranteePeriod { get; set; }
        public string GuaranteePeriodName { get; set; }
    }
}
