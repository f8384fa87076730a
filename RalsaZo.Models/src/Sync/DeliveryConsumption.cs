/*
 * Data record for a delivery order: dates for the kitchen and delivery stages, client, phone,
 * attendant, delivery type, deliveryman, fee, status, sequence, and lists of items and
 * transactions.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class DeliveryConsumption
    {
        public string ID { get; set; }

        public DateTime Date { get; set; }

        public DateTime? KitchenStartDate { get; set; }

        public DateTime? KitchenEndDate { get; set; }

        public DateTime? DeliveryStartDate { get; set; }

        public DateTime? DeliveryEndDate { get; set; }

        public string OperationID { get; set; }

        public Client Client { get; set; }

        public string Phone { get; set; }

        public User Attendant { get; set; }

        public List<ConsumptionItem> Items { get; set; }

        public List<Transaction> Transactions { get; set; }

        public DeliveryType DeliveryType { get; set; }

        public Deliveryman Deliveryman { get; set; }        

        /// <summary>
        /// Creates both lists empty so callers can add items and transactions at once, while
        /// Client, Attendant, DeliveryType and Deliveryman stay null until they are set.
        /// </summary>
        public DeliveryConsumption()
        {
            this.Items = new List<ConsumptionItem>();
            this.Transactions = new List<Transaction>();
        }

        public int Sequence { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// Nullable, so an unset fee stays distinct from a fee of zero.
        /// </summary>
        public double? DeliveryFee { get; set; }

        public bool IsTakeOut { get; set; }
    }
}
