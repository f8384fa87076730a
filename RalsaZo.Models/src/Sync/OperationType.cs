/*
 * Plain data record for a named operation type, with flags for admin use, credit, debit, client
 * and item use, and confirm-value use.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class OperationType
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public bool IsAdmin { get; set; }

        public bool AllowCredit { get; set; }

        public bool AllowDebit { get; set; }

        public bool AllowClient { get; set; }

        public bool AllowItem { get; set; }

        /// <summary>
        /// Sits beside Transaction.ConfirmValue, but this class does not link the two.
        /// </summary>
        public bool UseConfirmValue { get; set; }

        public DateTime LastChange { get; set; }
    }
}
