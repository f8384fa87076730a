/*
 * One installment of a sale budget, with date, sale and installment values, number and count, and
 * payment type and condition both as IDs and as loaded objects.
 */
using System;

using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Sale
{
    public class SaleBudgetInstallment
    {
        public int SaleBudgetInstallmentID { get; set; }

        public int SaleBudgetID { get; set; }

        public DateTime Date { get; set; }

        public decimal SaleValue { get; set; }

        public decimal Value { get; set; }

        public int InstallmentNumber { get; set; }

        public int InstallmentCount { get; set; }

        public string Description { get; set; }

        public int PaymentTypeID { get; set; }

        public int PaymentConditionID { get; set; }

        /// <summary>
        /// PaymentGuid is a long, not a Guid.
        /// </summary>
        public long PaymentGuid { get; set; }

        public PaymentType PaymentType { get; set; }

        public PaymentCondition PaymentCondition { get; set; }

    }
}
