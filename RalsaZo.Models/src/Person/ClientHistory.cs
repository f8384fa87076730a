/*
 * Records one dated history entry for a client, with status, origin, opportunity, optional user,
 * action, due date and due value, and an optional link to a master entry.
 */
using System;

namespace RalsaZo.Models.Person
{
    public class ClientHistory
    {
        public int ClientHistoryID { get; set; }
        public int ClientID { get; set; }
        public string Observation { get; set; }
        public DateTime Date { get; set; }
        public ClientHistoryStatusEnum HistoryStatus { get; set; }
        /// <summary>
        /// This text is stored alongside the HistoryStatus enum, and nothing here keeps the two in
        /// step.
        /// </summary>
        public string Status { get; set; }
        public ClientHistoryOriginEnum OriginID { get; set; }
        public int? Key { get; set; }
        public ClientHistoryOportunityEnum OportunityID { get; set; }
        public int? ClientHistoryMasterID { get; set; }
        public int? UserID { get; set; }
        public int? ClientHistoryActionID { get; set; }
        public DateTime? DueDate { get; set; }
        public decimal? DueValue { get; set; }
    }
}
