using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Represents a header of a sale return
    /// </summary>
    public class SaleReturn
    {
        #region class constructor

        /// <summary>
        /// Constructs a new instance of this class and initializes this class objects
        /// </summary>
        public SaleReturn()
        {
            //initializes the objects
            this.SaleReturnItems = new List<SaleReturnItem>();
        }

        #endregion

        #region class properties

        /// <summary>
        /// Gets or sets the return identifier
        /// </summary>
        public int SaleReturnID { get; set; }

        /// <summary>
        /// Gets or sets the origin identifier
        /// </summary>
        public int OriginID { get; set; }

        /// <summary>
        /// Gets or sets the reference identifier
        /// </summary>
        public int ReferenceKey { get; set; }

        /// <summary>
        /// Gets or sets the return value
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Gets or sets the payment type identifier
        /// </summary>
        public int PaymentTypeID { get; set; }

        /// <summary>
        /// Gets or sets the payment type name
        /// </summary>
        public string PaymentTypeName { get; set; }

        /// <summary>
        /// Gets or sets the return date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the stock location identifier
        /// </summary>
        public int? StockLocationID { get; set; }

        /// <summary>
        /// Gets or sets the user identifier
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the off line identifier
        /// </summary>
        public string OffLineID { get; set; }

        /// <summary>
        /// Gets or sets the reference payment
        /// </summary>
        public int ReferencePayment { get; set; }

        /// <summary>
        /// Gets the return items
        /// </summary>
        public List<SaleReturnItem> SaleReturnItems { get; set; }

        #endregion
    }//SaleReturn

    /// <summary>
    /// Represents an item of a sale return
    /// </summary>
    public class SaleReturnItem
    {
        #region class properties

        /// <summary>
        /// Gets or sets the return item identifier
        /// </summary>
        public int SaleReturnItemID { get; set; }

        /// <summary>
        /// Gets or sets the sale return identifier
        /// </summary>
        public int SaleReturnID { get; set; }

        /// <summary>
        /// Gets or sets the unit value
        /// </summary>
        public double UnitValue { get; set; }

        /// <summary>
        /// Gets or sets the total value
        /// </summary>
        public double TotalValue { get; set; }

        /// <summary>
        /// Gets or sets the amount
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the reference key identifier
        /// </summary>
        public int ReferenceKey { get; set; }

        /// <summary>
        /// Gets or sets the item identifier
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// Gets or sets the item name
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Gets or sets the item grid identifier
        /// </summary>
        public int? ItemGridID { get; set; }

        /// <summary>
        /// Gets or sets the item unit identifier
        /// </summary>
        public int ItemUnitID { get; set; }

        /// <summary>
        /// Indicates if the item movesstock or not
        /// </summary>
        public bool MovesStock { get; set; }

        #endregion
    }//SaleReturnItem
}
