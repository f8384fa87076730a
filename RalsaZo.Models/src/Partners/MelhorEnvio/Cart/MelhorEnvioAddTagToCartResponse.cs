/*
 * Describes one shipment order: identifiers, service and pricing, package measures, option flags,
 * product, volume and tag lists, and a series of lifecycle timestamps. The class has no
 * constructor, so each list is null until assigned. Every timestamp is DateTime?, so a step that
 * has not happened stays null rather than DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.MelhorEnvio.Cart
{
    public class MelhorEnvioAddTagToCartResponse
    {
        public string id { get; set; }
        public string protocol { get; set; }
        public int service_id { get; set; }
        public int agency_id { get; set; }
        public string contract { get; set; }
        public string service_code { get; set; }
        /// <summary>
        /// quote, price and discount are separate stored decimals, and nothing here checks price
        /// against quote minus discount.
        /// </summary>
        public decimal quote { get; set; }
        public decimal price { get; set; }
        public string coupon { get; set; }
        public decimal discount { get; set; }
        public int delivery_min { get; set; }
        public int delivery_max { get; set; }
        public string status { get; set; }
        public string reminder { get; set; }
        /// <summary>
        /// insurance_value is an int while the price fields are decimal, so it cannot hold a
        /// fractional amount.
        /// </summary>
        public int insurance_value { get; set; }
        public decimal? weight { get; set; }
        public decimal? width { get; set; }
        public decimal? height { get; set; }
        public decimal? length { get; set; }
        public decimal? diameter { get; set; }
        public string format { get; set; }
        /// <summary>
        /// billed_weight is a double, unlike the decimal? measures above, so it cannot be null and
        /// reads 0 when not set.
        /// </summary>
        public double billed_weight { get; set; }
        public bool receipt { get; set; }
        public bool own_hand { get; set; }
        public bool collect { get; set; }
        public DateTime? collect_scheduled_at { get; set; }
        public bool reverse { get; set; }
        public bool non_commercial { get; set; }
        public string authorization_code { get; set; }
        public string tracking { get; set; }
        public string self_tracking { get; set; }
        public string delivery_receipt { get; set; }
        public string additional_info { get; set; }
        public string cte_key { get; set; }

        public List<MelhorEnvioProduct> products { get; set; }
        public List<MelhorEnvioVolumeResponse> volumes { get; set; }
        public List<MelhorEnvioOptionsTag> tags { get; set; }

        public DateTime? paid_at { get; set; }
        public DateTime? generated_at { get; set; }
        public DateTime? posted_at { get; set; }
        public DateTime? delivered_at { get; set; }
        public DateTime? canceled_at { get; set; }
        public DateTime? suspended_at { get; set; }
        public DateTime? expired_at { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? updated_at { get; set; }
        public DateTime? parse_pi_at { get; set; }
    }
}
