/*
 * Holds one pre-sale line keyed by barcode, with sale value, discount, amount, PBMType and
 * PBMAuthID.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class PosPreSaleItem
    {
        public string PreSaleID { get; set; }
        public string BarCode { get; set; }
        public Decimal SaleValue { get; set; }
        public Decimal Discount { get; set; }
        public Decimal Amount { get; set; }
        public string PBMType { get; set; }
        public string PBMAuthID { get; set; }
    }
}
