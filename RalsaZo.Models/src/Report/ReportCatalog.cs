/*
 * Defines four flat row shapes for catalog reports: rows per client, price-list rows, purchase
 * rows, and sold-product rows with a proportion and a group label. They are plain auto-property
 * holders with no logic. Every value comes from the code that builds the report and reads as null,
 * zero or default(DateTime) until it is set.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportCatalogByPerson
    {
        public string Client { get; set; }

        public string Barcode { get; set; }

        public string Product { get; set; }

        public decimal Quantity { get; set; }

        public DateTime LastSaleDate { get; set; }

        public decimal MinimumPrice { get; set; }

        public decimal AveragePrice { get; set; }

        public decimal MaximumPrice { get; set; }

        public decimal TotalPrice { get; set; }

        public int ItemID { get; set; }
    }//ReportCatalogByPerson


    public class ReportCatalogPrices
    {
        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Barcode { get; set; }

        public string Product { get; set; }

        public decimal Cost { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// WholesalePrice is nullable, so a missing value stays null instead of reading as zero the
        /// way Cost and Price do.
        /// </summary>
        public decimal? WholesalePrice { get; set; }

    }//ReportCatalogPrices


    public class ReportCatalogPurchase
    {
        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Barcode { get; set; }

        public string Product { get; set; }

        public string Supplier { get; set; }

        public string Employee { get; set; }

        public decimal Quantity { get; set; }

        /// <summary>
        /// UnitCost and TotalCost are double while Quantity is decimal, so C# needs an explicit
        /// cast for any arithmetic that mixes them.
        /// </summary>
        public double UnitCost { get; set; }

        public double TotalCost { get; set; }

    }//ReportCatalogPurchase


    public class ReportCatalogSoldAbcCurve
    {
        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Product { get; set; }

        public double Quantity { get; set; }

        public decimal TotalSales { get; set; }

        public decimal SalesProportion { get; set; }

        public string Group { get; set; }
    }//ReportCatalogSoldAbcCurve  
}//RalsaZo.Models.Report namespace
