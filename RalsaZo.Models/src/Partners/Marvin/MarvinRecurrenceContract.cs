/*
 * Holds one recurrence contract with its due, event and creation dates, a status string and an
 * optional order link.
 */
using System;
namespace RalsaZo.Models.Partners.Marvin
{
    public class MarvinRecurrenceContract
    {
        public string recurrenceContractId { get; set; }
        public DateTime dueDate { get; set; }
        public string status { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Nullable, so a contract with no order keeps null rather than 0.
        /// </summary>
        public int? OrderID { get; set; }
        public RalsaZo.Models.UpStore.UpStoreEnum UpStoreID { get; set; }
        public string reference { get; set; }
        public DateTime createdAt { get; set; }
    }
}
