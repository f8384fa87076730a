/*
 * Bar tab settings gathered in one object. It holds flags for bar tab use, the server, kitchen and
 * button-group printers, PDV delivery and the waiter tip, and amounts for the consumption limit,
 * delivery fee and tip percentage. It also lists the tabs, employees, categories, deliverymen,
 * delivery types and change reasons.
 */
using System.Collections.Generic;
using Employee = RalsaZo.Models.Person.Employee;

namespace RalsaZo.Models.Configuration
{
    public class BarTabConfiguration
    {
        public List<BarTab> BarTabs { get; set; }
        public decimal ConsumptionLimit { get; set; }
        public decimal DeliveryFee { get; set; }
        public List<Employee> Employees { get; set; }
        public List<ItemCategory> ItemCategories { get; set; }
        public decimal TipPercentage { get; set; }
        public bool UseBartab { get; set; }
        public bool UseBartabServer { get; set; }
        public bool UseKitchenPrinter { get; set; }
        public bool UsePdvDelivery { get; set; }
        public bool UsePosButtonGroupPrinter { get; set; }
        public bool UseWaiterServiceTip { get; set; }
        public List<RalsaZo.Models.Pos.Deliveryman> DeliverymanList { get; set; }
        public List<RalsaZo.Models.Pos.DeliveryType> DeliveryTypeList { get; set; }
        public List<BarTabChangeReason> BarTabChangeReasonList { get; set; }
    }
}
