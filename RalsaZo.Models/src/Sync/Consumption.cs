using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Holds one consumption: start and optional end, the users who opened and closed it, cancel
    /// and courtesy state, limits, bill request and print dates, and client data. Client details
    /// are copied into flat fields and may also appear as a full Client object. Items and events
    /// come as lists of ConsumptionItem and ConsumptionEvent, while transactions are held as a
    /// single string.
    /// </summary>
    public class Consumption
    {
        public long ID { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Nullable, unlike StartDate, so a consumption can be stored without an end date.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public long StartUserID { get; set; }

        public long EndUserID { get; set; }

        public bool IsCanceled { get; set; }

        public string OperationID { get; set; }

        public int COO { get; set; }

        public int CER { get; set; }

        public long? ClientQuantity { get; set; }

        public string ClientName { get; set; }

        public string ClientCpf { get; set; }

        public string ClientCnpj { get; set; }

        public string ClientEmail { get; set; }

        public DateTime? BillRequestDate { get; set; }

        public DateTime? BillPrintDate { get; set; }

        public double ConsumptionLimit { get; set; }

        public double CourtesyLimit { get; set; }

        public bool IsCourtesy { get; set; }

        public long CourtesyUserID { get; set; }

        /// <summary>
        /// A string here, while BarTab.Number is an int.
        /// </summary>
        public string BarTabNumber { get; set; }

        public string StartUserName { get; set; }

        public long? DeliveryTypeID { get; set; }

        public string ClientAlias { get; set; }

        public bool Block { get; set; }

        public Client Client { get; set; }

        /// <summary>
        /// Items and Events are not initialized here, so they are null until assigned.
        /// </summary>
        public List<ConsumptionItem> Items { get; set; }

        public List<ConsumptionEvent> Events { get; set; }

        /// <summary>
        /// A single string, not a list of Transaction objects; this class does not define its
        /// format.
        /// </summary>
        public string Transactions { get; set; }

        public int? TypeCloseOperation { get; set; }
    }
}
