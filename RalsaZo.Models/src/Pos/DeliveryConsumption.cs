/*
 * Describes a delivery consumption: client, phone, items, delivery type, status, fee and discount.
 * Date is a string rather than a DateTime, and DeliveryFee is nullable, so an absent fee reads as
 * null rather than 0.
 */
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class DeliveryConsumption
    {
        public string ID { get; set; }
        public int Sequence { get; set; }
        public string Date { get; set; }
        public Client Client { get; set; }
        public string Phone { get; set; }
        public List<ConsumptionItem> Items { get; set; }
        public DeliveryType DeliveryType { get; set; }
        public int Status { get; set; }
        public decimal? DeliveryFee { get; set; }
        public decimal DiscountValue { get; set; }
        public bool IsDiscountPercentage { get; set; }
        public bool IsTakeOut { get; set; }
    }
}
