/*
 * Maps two payload families. The first is a menu tree of categories, items and next-step links.
 * The second is an order wrapped in a success flag, whose details hold payments, a merchant,
 * discounts, an address, items and a customer. Ping and Doc are separate small shapes. Money
 * fields are decimals, except Payment.value, which is a string. Discount.amount and
 * Payment.changeFor are nullable, so readers must handle null and parse text where the type says
 * so.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.DeliveryApps.Partners.AnotaAI
{
    [IgnoreAngularGenerator]
    public class Menu
    {
        public bool success { get; set; }
        public string message { get; set; }
        public System.Collections.Generic.List<Category> categories { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Category
    {
        public string title { get; set; }
        public string id { get; set; }
        /// <summary>
        /// The property is named itens as it stands, and renaming it changes which input key it
        /// binds to.
        /// </summary>
        public System.Collections.Generic.List<Iten> itens { get; set; }
        public bool is_additional { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Iten
    {
        public string id { get; set; }
        public string title { get; set; }
        public decimal price { get; set; }
        public int max { get; set; }
        /// <summary>
        /// Named _out because out is a C# keyword. Being nullable, it keeps an absent value (null)
        /// apart from false.
        /// </summary>
        public Nullable<bool> _out { get; set; }
        public string external_id { get; set; }
        /// <summary>
        /// Each entry names a category by category_title and category_id. The link is by value, not
        /// a reference to a Category object.
        /// </summary>
        public System.Collections.Generic.List<Next_Steps> next_steps { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Next_Steps
    {
        public string category_title { get; set; }
        public string category_id { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Order
    {
        public bool success { get; set; }
        public OrderDetail info { get; set; }
    }
    [IgnoreAngularGenerator]
    public class OrderDetail
    {
        public int menu_version { get; set; }
        public int shortReference { get; set; }
        public DateTime time_max { get; set; }
        public System.Collections.Generic.List<Payment> payments { get; set; }
        public Merchant merchant { get; set; }
        public int check { get; set; }
        public string type { get; set; }
        public DateTime createdAt { get; set; }
        public decimal total { get; set; }
        /// <summary>
        /// Held as a decimal, so a fee with cents deserializes into this field.
        /// </summary>
        public decimal deliveryFee { get; set; }
        public System.Collections.Generic.List<Discount> discounts { get; set; }
        public Deliveryaddress deliveryAddress { get; set; }
        /// <summary>
        /// id is a string, while shortReference is an int.
        /// </summary>
        public string id { get; set; }
        public System.Collections.Generic.List<Item> items { get; set; }
        public Customer customer { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Discount
    {
        public string tag { get; set; }
        /// <summary>
        /// amount is nullable, so a discount tag can arrive with no value.
        /// </summary>
        public Nullable<decimal> amount { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Deliveryaddress
    {
        public string reference { get; set; }
        public string country { get; set; }
        public string streetName { get; set; }
        public string formattedAddress { get; set; }
        public string city { get; set; }
        public string streetNumber { get; set; }
        public string postalCode { get; set; }
        public Coordinates coordinates { get; set; }
        public string state { get; set; }
        public string neighborhood { get; set; }
        public string complement { get; set; }
    }
    /// <summary>
    /// Has no members, so any coordinate data in the input has nowhere to be stored.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Coordinates
    {
    }
    [IgnoreAngularGenerator]
    public class Customer
    {
        public string phone { get; set; }
        public string name { get; set; }
        public string id { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Payment
    {
        public string cardSelected { get; set; }
        public string code { get; set; }
        /// <summary>
        /// changeFor is null when no change amount is given, while value is text and must be parsed
        /// before any arithmetic.
        /// </summary>
        public Nullable<decimal> changeFor { get; set; }
        public string name { get; set; }
        public string externalId { get; set; }
        public bool prepaid { get; set; }
        public string value { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Item
    {
        public int quantity { get; set; }
        public System.Collections.Generic.List<Subitem> subItems { get; set; }
        public string name { get; set; }
        public string externalId { get; set; }
        public string externalCode { get; set; }
        public string priceModel { get; set; }
        /// <summary>
        /// price and total are separate decimals. Nothing here checks that total equals price times
        /// quantity.
        /// </summary>
        public decimal price { get; set; }
        public decimal total { get; set; }
        public string observation { get; set; }
    }
    [IgnoreAngularGenerator]
    public class Merchant
    {
        public string unit { get; set; }
        public string name { get; set; }
        public string id { get; set; }
        public string restaurantId { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Ping
    {
        public bool success { get; set; }
        public Info info { get; set; }
    }


    [IgnoreAngularGenerator]
    public class Doc
    {
        public string _id { get; set; }
        public int check { get; set; }
    }
}
