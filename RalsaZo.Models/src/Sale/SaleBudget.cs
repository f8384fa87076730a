/*
 * A sale budget with client, addresses and seller both by ID and as loaded objects, dates, money
 * totals, status, observation, item and installment lists, and a SaleOrderID. The money fields are
 * separate stored decimals, and none is derived from Items or Installments here.
 */
using System;
using System.Collections.Generic;

using RalsaZo.Models.Person;

namespace RalsaZo.Models.Sale
{

    public class SaleBudget
    {
        public int SaleBudgetID { get; set; }

        public int ClientID { get; set; }

        public int BillingAddressID { get; set; }

        public int DeliveryAddressID { get; set; }

        public int SellerID { get; set; }

        public DateTime IssueDate { get; set; }

        /// <summary>
        /// The dates after IssueDate are nullable, so a budget may lack delivery, ordering, cancel
        /// or expiration dates.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        public DateTime? OrderingDate { get; set; }

        public DateTime? CancelDate { get; set; }

        public DateTime? ExpirationDate { get; set; }



        public decimal Subtotal { get; set; }

        public decimal Shipping { get; set; }

        public decimal Discount { get; set; }

        public decimal GeneralTaxes { get; set; }

        public decimal Total { get; set; }

        // Não mapeado
        public decimal GeneralDiscount { get; set; }

        /// <summary>
        /// The percentage and total-discount fields sit beside Discount as plain values, and
        /// nothing here relates a percentage to its value.
        /// </summary>
        public decimal GeneralDiscountPercentage { get; set; }

        public decimal TotalDiscountPercent { get; set; }

        public decimal TotalDiscountValue { get; set; }

        public SaleBudgetStatusEnum Status { get; set; }

        public string Observation { get; set; }

        public Client Client { get; set; }

        public ClientAddress BillingAddress { get; set; }

        public ClientAddress DeliveryAddress { get; set; }

        public Employee Seller { get; set; }

        public List<SaleBudgetItem> Items { get; set; }

        public List<SaleBudgetInstallment> Installments { get; set; }

        /// <summary>
        /// Plain int, so a budget not linked to an order carries 0.
        /// </summary>
        public int SaleOrderID { get; set; }

        /// <summary>
        /// Nullable bool with three states, while ClientID stays a non-nullable int.
        /// </summary>
        public bool? NoClient { get; set; }
    }
}
