/*
 * Defines a flat kardex summary row and a nested cost kardex. In the nested form, a description
 * holds a list of items, each item holds its movement rows and one total, and each row carries
 * previous, movement and resulting amount and value figures. The constructors create the Items and
 * Rows lists, so they start empty rather than null. Total has no initializer and stays null until
 * set. A stock location status row closes the file.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Report
{
    public class ReportStockKardex
    {
        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Barcode { get; set; }

        public string Product { get; set; }

        public decimal Initial { get; set; }

        public decimal Input { get; set; }

        public decimal Output { get; set; }

        public decimal Purchase { get; set; }

        public decimal Sale { get; set; }

        public decimal Available { get; set; }
    }//ReportStockKardex


    public class ReportStockKardexCost
    {
        public string Description { get; set; }
        public List<ReportStockKardexCostItem> Items { get; set; }

        public ReportStockKardexCost()
        {
            Items = new List<ReportStockKardexCostItem>();
        }
    }

    public class ReportStockKardexCostItem
    {
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string Barcode { get; set; }
        public List<ReportStockKardexCostRow> Rows { get; set; }
        /// <summary>
        /// Total is not created by the constructor, so code that reads Total.TotalIncome or the
        /// other totals must first make sure it was assigned.
        /// </summary>
        public ReportStockKardexCostTotal Total { get; set; }

        public ReportStockKardexCostItem()
        {
            Rows = new List<ReportStockKardexCostRow>();
        }
    }

    public class ReportStockKardexCostTotal
    {
        public decimal TotalIncome {
            get;
            set;
        }

        public decimal TotalAmountIncome {
            get;
            set;
        }

        public decimal TotalOutcome {
            get;
            set;
        }

        public decimal TotalAmountOutcome {
            get;
            set;
        }

    }

    public class ReportStockKardexCostRow
    {
        public string ItemName { get; set; }
        public string Barcode { get; set; }
        public int ItemID { get; set; }
        public RalsaZo.Models.Stock.StockMovementTypeEnum StockMovementType { get; set; }
        /// <summary>
        /// InputOutputFactor is an int kept beside StockMovementType. The class does not tie the
        /// two together, so setting one leaves the other unchanged.
        /// </summary>
        public int InputOutputFactor { get; set; }
        public DateTime FinancialDate { get; set; }
        public DateTime ConsolidationDate { get; set; }
        public string MovementDescription { get; set; }
        /// <summary>
        /// InvoiceNumber is nullable, so a movement without an invoice can leave it null.
        /// </summary>
        public int? InvoiceNumber { get; set; }
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public decimal UnitValue { get; set; }
        public decimal TotalValue { get; set; }
        public decimal AverageCostValue { get; set; }
        public decimal InitialCost { get; set; }
        public decimal InitialStock { get; set; }
        public decimal ResultAmount { get; set; }
        public decimal ResultUnitValue { get; set; }
        public decimal ResultTotalValue { get; set; }
        /// <summary>
        /// The Previous and Result amount, unit value and total value come in matching sets of
        /// three. Nothing here computes any one of them from the others.
        /// </summary>
        public decimal PreviousAmount { get; set; }
        public decimal PreviousUnitValue { get; set; }
        public decimal PreviousTotalValue { get; set; }
    }

    public class ReportStockLocationStatus
    {
        public string Barcode { get; set; }

        public string Product { get; set; }

        public string Location { get; set; }

        public decimal Stock { get; set; }

        public decimal Cost { get; set; }

        public decimal TotalCost { get; set; }

        public decimal SaleValue { get; set; }

        public decimal TotalSaleValue { get; set; }
    }//ReportStockLocationStatus
}//RalsaZo.Models.Report namespace
