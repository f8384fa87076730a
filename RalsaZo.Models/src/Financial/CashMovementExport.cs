/*
 * Holds the filters for a cash-movement export: a date range, account, payment type, value range,
 * optional management account and user.
 */
using System;

namespace RalsaZo.Models.Financial
{
    public class CashMovementExport
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int AccountID { get; set; }

        public int PaymentTypeID { get; set; }

        /// <summary>
        /// The value bounds are double, not decimal, so they compare against amounts with
        /// floating-point rounding.
        /// </summary>
        public double ValueFrom { get; set; }

        public double ValueTo { get; set; }

        /// <summary>
        /// Nullable, so the export can omit the management-account filter.
        /// </summary>
        public int? ManagementAccountID { get; set; }

        public int UserID { get; set; }
    }
}
