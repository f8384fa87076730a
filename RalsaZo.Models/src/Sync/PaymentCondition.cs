/*
 * Plain data record for a named payment condition under a payment type: installment count, day
 * intervals, active and immediate flags, and an alias.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class PaymentCondition
    {
        public string ID { get; set; }

        public long PaymentTypeID { get; set; }

        public int NuInstallments { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Plain day counts; this class does no date arithmetic with them.
        /// </summary>
        public int DaysFirstInterval { get; set; }

        public int DaysInterval { get; set; }

        public bool IsActive { get; set; }

        public DateTime LastChange { get; set; }

        public bool IsImmediate { get; set; }

        public string Alias { get; set; }
    }
}
