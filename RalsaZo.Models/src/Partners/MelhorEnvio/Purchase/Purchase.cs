/*
 * Models a purchase as a nested graph: a Purchase holds lists of Transaction and Order, and each
 * Order links From, To, Service, Agency and an Invoice, plus lists of Tag and Product. Address
 * nests City, then State, then Country. No class here has a constructor, so every list and nested
 * object is null until assigned, and callers must check before walking the graph. Nullable
 * DateTime marks steps that may not have happened, while plain DateTime fields such as created_at
 * read DateTime.MinValue when unset.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.MelhorEnvio.Purchase
{
    public class Purchase
    {
        public string id { get; set; }
        public string protocol { get; set; }
        /// <summary>
        /// total and discount are separate stored decimals, and nothing here derives one from the
        /// other or from the orders' prices.
        /// </summary>
        public decimal total { get; set; }
        public decimal discount { get; set; }
        public string status { get; set; }
        /// <summary>
        /// paid_at is a string here, while Order.paid_at is a non-nullable DateTime, so the two
        /// cannot be compared without parsing.
        /// </summary>
        public string paid_at { get; set; }
        public DateTime? canceled_at { get; set; }
        public DateTime created_at { get; set; }
        public DateTime? updated_at { get; set; }
        public string payment { get; set; }
        public List<Transaction> transactions { get; set; }
        public List<Order> orders { get; set; }
    }

    /// <summary>
    /// Each Transaction has its own nullable stamps for authorized, unauthorized, reserved and
    /// canceled, and nothing here stops more than one being set.
    /// </summary>
    public class Transaction
    {
        public string id { get; set; }
        public string protocol { get; set; }
        public decimal value { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public string description { get; set; }
        public DateTime? authorized_at { get; set; }
        public DateTime? unauthorized_at { get; set; }
        public DateTime? reserved_at { get; set; }
        public DateTime? canceled_at { get; set; }
        public DateTime created_at { get; set; }
        public string description_internal { get; set; }
        /// <summary>
        /// Null unless assigned; Reason pairs a numeric id with a label and a description.
        /// </summary>
        public Reason reason { get; set; }
    }

    public class Reason
    {
        public int id { get; set; }
        public string label { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// Country's id is a string, unlike the int ids of State and City.
    /// </summary>
    public class Country
    {
        public string id { get; set; }
        public string country { get; set; }
    }

    public class State
    {
        public int id { get; set; }
        public string state { get; set; }
        public string state_abbr { get; set; }
        public Country country { get; set; }
    }

    public class City
    {
        public int id { get; set; }
        public string city { get; set; }
        public State state { get; set; }
    }

    /// <summary>
    /// Reading a country name from an Address goes through City, State and Country, so it needs
    /// three null checks, as in address.city?.state?.country?.country.
    /// </summary>
    public class Address
    {
        public int id { get; set; }
        public string label { get; set; }
        public string postal_code { get; set; }
        public string address { get; set; }
        public int? number { get; set; }
        public string complement { get; set; }
        public string district { get; set; }
        public decimal latitude { get; set; }
        public decimal longitude { get; set; }
        /// <summary>
        /// confirmed_at is text, while created_at and updated_at are non-nullable DateTime and read
        /// DateTime.MinValue when unset.
        /// </summary>
        public string confirmed_at { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public City city { get; set; }
    }

    /// <summary>
    /// Every Phone timestamp, including created_at, is a string, unlike Address, where those are
    /// DateTime.
    /// </summary>
    public class Phone
    {
        public int id { get; set; }
        public string label { get; set; }
        public string phone { get; set; }
        public string type { get; set; }
        public string country_id { get; set; }
        public string confirmed_at { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
    }

    /// <summary>
    /// value is decimal? and uploaded_at is DateTime?, so a missing invoice amount stays null
    /// rather than reading 0.
    /// </summary>
    public class Invoice
    {
        public string model { get; set; }
        public string number { get; set; }
        public string serie { get; set; }
        public string key { get; set; }
        public decimal? value { get; set; }
        public string cfop { get; set; }
        public string issued_at { get; set; }
        public DateTime? uploaded_at { get; set; }
        public string to_document { get; set; }
    }

    public class Tag
    {
        public string tag { get; set; }
        public string url { get; set; }
    }

    /// <summary>
    /// This Product has an int quantity and a nullable weight, unlike MelhorEnvioProduct, whose
    /// quantity and weight are non-null decimals.
    /// </summary>
    public class Product
    {
        public string name { get; set; }
        public int quantity { get; set; }
        public decimal unitary_value { get; set; }
        public decimal? weight { get; set; }
    }

    /// <summary>
    /// Shares most scalar fields with MelhorEnvioAddTagToCartResponse, but some types differ:
    /// reminder, tracking, self_tracking and delivery_receipt are object, billed_weight is decimal,
    /// and paid_at and created_at cannot be null.
    /// </summary>
    public class Order
    {
        public string id { get; set; }
        public string protocol { get; set; }
        public int service_id { get; set; }
        public int agency_id { get; set; }
        public string contract { get; set; }
        public string service_code { get; set; }
        /// <summary>
        /// quote, price and discount are stored as given, and nothing here computes price from
        /// quote or applies the discount.
        /// </summary>
        public decimal quote { get; set; }
        public decimal price { get; set; }
        public string coupon { get; set; }
        public decimal discount { get; set; }
        public int delivery_min { get; set; }
        public int delivery_max { get; set; }
        public string status { get; set; }
        public object reminder { get; set; }
        public int insurance_value { get; set; }
        public decimal? weight { get; set; }
        public decimal? width { get; set; }
        public decimal? height { get; set; }
        public decimal? length { get; set; }
        public decimal? diameter { get; set; }
        public string format { get; set; }
        public decimal billed_weight { get; set; }
        public bool receipt { get; set; }
        public bool own_hand { get; set; }
        public bool collect { get; set; }
        public DateTime? collect_scheduled_at { get; set; }
        public bool reverse { get; set; }
        public bool non_commercial { get; set; }
        public string authorization_code { get; set; }
        /// <summary>
        /// Typed object, so tracking values must be checked for null and type before use as text.
        /// </summary>
        public object tracking { get; set; }
        public object self_tracking { get; set; }
        public object delivery_receipt { get; set; }
        public string additional_info { get; set; }
        public string cte_key { get; set; }
        /// <summary>
        /// paid_at is non-nullable, so an order whose payment time is never set reads
        /// DateTime.MinValue here.
        /// </summary>
        public DateTime paid_at { get; set; }
        public DateTime? generated_at { get; set; }
        public DateTime? posted_at { get; set; }
        public DateTime? delivered_at { get; set; }
        public DateTime? canceled_at { get; set; }
        public DateTime? suspended_at { get; set; }
        public DateTime? expired_at { get; set; }
        public DateTime created_at { get; set; }
        public DateTime? updated_at { get; set; }
        public DateTime? parse_pi_at { get; set; }
        public From from { get; set; }
        public To to { get; set; }
        public Service service { get; set; }
        public Agency agency { get; set; }
        public Invoice invoice { get; set; }
        public List<Tag> tags { get; set; }
        public List<Product> products { get; set; }
    }
}
