/*
 * Sends a bar tab's consumption for an operation. It carries the user and attendant, the client
 * details, block and courtesy settings, both limits, the delivery type, the bill date and a cancel
 * choice. It also says whether this updates an existing consumption, and it holds the printing
 * flag and counters, the items and the events.
 */
using System;
using System.Collections.Generic;

namespace CyraRel.Models
{
    public class SendConsumptionRequest : BaseRequest
    {
        public string OperationID { get; set; }

        public int BarTabNumber { get; set; }

        public long UserID { get; set; }

        public long AttendantUserID { get; set; }

        /// <summary>
        /// Nullable, so an unset client count differs from zero.
        /// </summary>
        public long? ClientQuantity { get; set; }

        public string ClientName { get; set; }

        public string ClientCpf { get; set; }

        public string ClientCnpj { get; set; }

        public string ClientEmail { get; set; }

        public string ClientAlias { get; set; }

        public RalsaZo.Models.Sync.Client Client { get; set; }

        public bool Block { get; set; }

        public bool IsCourtesy { get; set; }

        public long CourtesyUserID { get; set; }

        /// <summary>
        /// CourtesyLimit is nullable while ConsumptionLimit is not, so only the courtesy limit can
        /// be absent.
        /// </summary>
        public double? CourtesyLimit { get; set; }

        public double ConsumptionLimit { get; set; }

        public long? DeliveryTypeID { get; set; }

        public DateTime? BillRequestDate { get; set; }

        /// <summary>
        /// A nullable bool, so null, true and false are three distinct states.
        /// </summary>
        public bool? CancelBill { get; set; }

        public bool IsConsumptionUpdate { get; set; }

        public bool PrintConsumptionItems { get; set; }

        public int CurrentPrinterCount { get; set; }

        public int TotalPrinterCount { get; set; }

        public List<RalsaZo.Models.Sync.ConsumptionItem> Items { get; set; }

        public List<RalsaZo.Models.Sync.ConsumptionEvent> Events { get; set; }
    }
}
