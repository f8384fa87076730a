/*
 * Declares queue operation kinds with explicit numbers from None (0) to 16, and a result stating
 * whether an index update happened and when.
 */
using System;

namespace RalsaZo.Models.AccumulatedIndex
{
    /// <summary>
    /// Every member has an explicit number, so reordering members keeps their values, and None is
    /// the default 0.
    /// </summary>
    public enum QueueOperationsEnum
    {
        None = 0,
        Financial = 1,
        SaleOrder = 2,
        Coupon = 3,
        Purchase = 4,
        Atualizar = 5,
        CALCULATE_ACCUMULATED_INDEX_SALE_ORDER = 6,
        CashMove = 7,
        Cashback = 8,
        DeleteAndInsert = 9,
        Insert = 10,
        OperationSync = 11,
        Partner = 12,
        PurchaseMove = 13,
        SATIsInvalid = 14,
        Sales = 15,
        UPDATE_ABC_ANALYSIS_SALE_ORDER = 16,
    }

    public class UpdateIndexResult
    {
        #region Properties

        public bool IndexUpdated { get; set; }
        /// <summary>
        /// LastUpdate is not nullable, so a result with IndexUpdated false still holds a date,
        /// DateTime.MinValue if never set.
        /// </summary>
        public DateTime LastUpdate { get; set; }

        #endregion
    }
}
