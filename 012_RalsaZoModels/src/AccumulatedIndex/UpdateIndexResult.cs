using System;

namespace RalsaZo.Models.AccumulatedIndex
{
    /// <summary>
    /// The numeric values may be stored or queued, so existing numbers must stay fixed.
    /// </summary>
    public enum QueueOperationsEnum
    {
        None = 0,
        Financial = 1,
        SaleOrder = 2,
        Coupon = 3,
        Purchase = 4
    }

    public class UpdateIndexResult
    {
        #region Properties

        /// <summary>
        /// False means the index was not updated on this run.
        /// </summary>
        public bool IndexUpdated { get; set; }
        public DateTime LastUpdate { get; set; }

        #endregion
    }
}
