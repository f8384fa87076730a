/*
 * Models a Goomer order and its menu pieces in six classes, each tagged
 * Common.IgnoreAngularGenerator. Order is the root: it holds money amounts as decimals, a
 * scheduled flag with an optional scheduledDateTime, a Customer, an Address, and lists of Product
 * and Payment. Category and OptionMenu stand apart from Order and describe menu entries with
 * separate onsite and delivery availability flags.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.Goomer
{
    [Common.IgnoreAngularGenerator]
    public class Category
    {
        public int categoryId { get; set; }
        public string name { get; set; }
        public bool availableOnsite { get; set; }
        public bool availableDelivery { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class OptionMenu
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// min and max are plain ints. Nothing here checks that min is at most max or that the
        /// options count falls between them.
        /// </summary>
        public int min { get; set; }
        public int max { get; set; }
        public bool availableOnsite { get; set; }
        public bool availableDelivery { get; set; }
        public List<Option> options { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Order
    {
        public int id { get; set; }
        public string status { get; set; }
        /// <summary>
        /// subtotal, discount, total and deliveryFee are stored separately. Nothing here derives
        /// total from the others, so changing one leaves the rest as they were.
        /// </summary>
        public decimal subtotal { get; set; }
        public decimal discount { get; set; }
        public decimal total { get; set; }
        public decimal deliveryFee { get; set; }
        public string deliveryWay { get; set; }
        public bool scheduled { get; set; }
        /// <summary>
        /// scheduledDateTime is nullable and separate from scheduled; nothing here ties the two
        /// together.
        /// </summary>
        public DateTime? scheduledDateTime { get; set; }
        public Customer customer { get; set; }
        public Address address { get; set; }
        public List<Product> products { get; set; }
        public List<Payment> payments { get; set; }
        public decimal paymentChange { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Address
    {
        public string state { get; set; }
        public string city { get; set; }
        public string neighborhood { get; set; }
        public string street { get; set; }
        public string streetNumber { get; set; }
        public string complement { get; set; }
        public string reference { get; set; }
        public string zipCode { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Product
    {
        public string code { get; set; }
        public string name { get; set; }
        public decimal price { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// observations and extras stay null, not empty, until they are assigned.
        /// </summary>
        public List<string> observations { get; set; }
        public List<Extra> extras { get; set; }
    }

    [Common.IgnoreAngularGenerator]
    public class Payment
    {
        public string type { get; set; }
        public string flag { get; set; }
        public decimal value { get; set; }
        public string method { get; set; }
        public string nsu { get; set; }
    }
}
