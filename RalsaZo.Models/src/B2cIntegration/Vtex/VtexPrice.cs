/*
 * Holds a VTEX price: a markup, base and list prices, and fixed prices, each tied to a trade
 * policy, a minimum quantity and a from-to date range.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Vtex
{

    public class VtexPrice
    {
        public int markup { get; set; }
        public decimal basePrice { get; set; }
        public decimal listPrice { get; set; }
        public List<VtexFixedprice> fixedPrices { get; set; }
    }

    public class VtexFixedprice
    {
        public string tradePolicyId { get; set; }
        /// <summary>
        /// value is a float while the outer prices are decimal and listPrice here is a nullable
        /// int, so converting between them can change cents.
        /// </summary>
        public float value { get; set; }
        public int? listPrice { get; set; }
        public int minQuantity { get; set; }
        public Daterange dateRange { get; set; }
    }

    public class Daterange
    {
        public DateTime from { get; set; }
        public DateTime to { get; set; }
    }

}
