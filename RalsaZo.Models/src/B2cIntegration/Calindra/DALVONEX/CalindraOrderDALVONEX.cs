/*
 * Shapes a paged order listing: the response pairs page info with a list of orders, and each order
 * flattens customer, address, billing and totals into one record with its list of products. No
 * member is computed from another, so totals and product prices are stored exactly as filled.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.Calindra.DALVONEX
{
    [IgnoreAngularGenerator]
    public class CalindraOrderDALVONEX
    {
        public int OrderId { get; set; }
        public string CostumerFullName { get; set; }
        public string CostumerDocument { get; set; }
        public string CostumerEmail { get; set; }
        public string AddressZipCode { get; set; }
        public string AddressState { get; set; }
        public string AddressCity { get; set; }
        public string AddressNeighborhood { get; set; }
        public string AddressStreet { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public DateTime OrderDate { get; set; }
        public decimal AddressFreightValue { get; set; }
        public string BillPaymentType { get; set; }
        public decimal BillTotalValue { get; set; }
        public int BillInstallments { get; set; }
        public DateTime SendDate { get; set; }
        /// <summary>
        /// TotalProductsPrice and TotalPriceWithFreight are stored values, not sums of Products or
        /// of AddressFreightValue.
        /// </summary>
        public decimal TotalProductsPrice { get; set; }
        public decimal TotalPriceWithFreight { get; set; }
        public List<CalindraProductDALVONEX> Products { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraProductDALVONEX
    {
        public string ProductName { get; set; }
        public decimal ProductPrice { get; set; }
        public string ClothesSize { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrdersDALVONEXResponse
    {
        public CalindraOrdersInfoDALVONEXResponse Info { get; set; }
        public List<CalindraOrderDALVONEX> Orders { get; set; }
    }

    [IgnoreAngularGenerator]
    public class CalindraOrdersInfoDALVONEXResponse
    {
        /// <summary>
        /// Nothing here fixes whether pageIndex counts from 0 or 1.
        /// </summary>
        public int pageSize { get; set; }
        public int pageIndex { get; set; }
    }
}
