/*
 * Result record for an item sync. It holds a success flag and a message, insert, update and error
 * counts, and a list of log messages.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class SyncItemsLog
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public int ItemInsertQuantity { get; set; }
        public int ItemUpdateQuantity { get; set; }
        public int ItemErrorQuantity { get; set; }
        public List<string> LogMessages { get; set; }

        /// <summary>
        /// Leaves the three counts at 0. Neither constructor sets LogMessages, so it stays null
        /// until assigned, and with no parameterless constructor every instance goes through one of
        /// these two.
        /// </summary>
        public SyncItemsLog(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public SyncItemsLog(bool success, string message, int itemInsertQuantity, int itemUpdateQuantity, int itemErrorQuantity)
        {
            Success = success;
            Message = message;

            ItemInsertQuantity = itemInsertQuantity;
            ItemUpdateQuantity = itemUpdateQuantity;
            ItemErrorQuantity = itemErrorQuantity;
        }

    }
}
