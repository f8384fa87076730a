/*
 * One returned item of a sale order, with order item, item, grid and unit keys, return date,
 * amount and value, the user, a total, the stock location and the payment type used for the
 * return.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using System;

using RalsaZo.Models.Catalog;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Stock;

namespace RalsaZo.Models.Sale
{

    public class SaleItemReturn
    {
        public int SaleOrderItemID { get; set; }
        public int SaleOrderID { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public int ItemUnitID { get; set; }
        public DateTime ReturnDate { get; set; }
        public decimal Amount { get; set; }
        public decimal ReturnValue { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Total is stored beside Amount and ReturnValue, not computed from them.
        /// </summary>
        public decimal Total { get; set; }

        //Modelos complementares
        public Item Item { get; set; }

        public ItemGrid ItemGrid { get; set; }

        /// <summary>
        /// This ItemUnit is the fiscal type chosen by the alias at the top.
        /// </summary>
        public ItemUnit ItemUnit { get; set; }

        public int StockLocationID { get; set; }

        public StockLocation StockLocation { get; set; }

        public int PaymentTypeID { get; set; }//Tabela HistoryPayment

        /// <summary>
        /// The object is named ReturnPaymentType while its key is PaymentTypeID.
        /// </summary>
        public PaymentType ReturnPaymentType { get; set; }
    }
}
