/*
 * Report models. SalesResport groups PGTO payment rows and PROD product rows, each a flat set of
 * string columns, and both row types carry a PaymentTypeID. SaleNSUReport is a typed row per
 * payment type of a coupon, with amounts, NSU and DanfeKey.
 */
using System;
using System.Collections.Generic;


namespace RalsaZo.Models.Partners.QuaviZa
{
    public class SalesResport
    {
        public List<PGTO> pgtoList { get; set; }
        public List<PROD> prodList { get; set; }
    }

    /// <summary>
    /// Every PGTO column is a string, date columns included, so nothing is parsed or validated when
    /// a row is filled.
    /// </summary>
    public class PGTO
    {
        public string PaymentTypeID { get; set; }
        public string FIXO_0 { get; set; }
        public string FIXO_1 { get; set; }
        public string FIXO_2 { get; set; }
        public string FORMA_PGTO { get; set; }
        public string DATA { get; set; }
        public string FIXO_3 { get; set; }
        public string FIXO_4 { get; set; }
        public string FIXO_5 { get; set; }
        public string FIXO_6 { get; set; }
        public string FIXO_7 { get; set; }
        public string FIXO_8 { get; set; }
        public string DATA_2 { get; set; }
        public string COND_PGTO { get; set; }
        public string FIXO_9 { get; set; }
        public string EQUIPE { get; set; }
        public string FIXO_10 { get; set; }
        public string FIXO_11 { get; set; }
    }

    /// <summary>
    /// PROD also holds only strings, so any column used as a number or date must be parsed first.
    /// </summary>
    public class PROD
    {
        public string PaymentTypeID { get; set; }
        public string DATA { get; set; }
        public string FIXO_0 { get; set; }
        public string SEQ { get; set; }
        public string COD_PRODUTO { get; set; }
        public string QTDE { get; set; }
        public string UNIDADE_MEDIDA { get; set; }
        public string FIXO_1 { get; set; }
        public string FIXO_2 { get; set; }
        public string FIXO_3 { get; set; }
        public string FIXO_4 { get; set; }
        public string VLMU { get; set; }
    }
    
    /// <summary>
    /// Unlike PGTO and PROD, this row uses typed fields: int ids, an Int64 invoice number, a
    /// DateTime and decimal amounts.
    /// </summary>
    public class SaleNSUReport
    {
        public int CouponId { get; set; }
        /// <summary>
        /// Int64 allows invoice numbers above int's limit of 2,147,483,647.
        /// </summary>
        public Int64 InvoiceNumber { get; set; }
        public DateTime CouponDate { get; set; }
        public int PDVId { get; set; }
        public int PaymentTypeId { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// The model stores these four amounts as given and does not compute or check any relation
        /// between them.
        /// </summary>
        public decimal TotalPaymentType { get; set; }
        public decimal DiscountPaymentType { get; set; }
        public decimal ValuePaymentType { get; set; }
        public decimal FractionPaymentType { get; set; }
        public string NSU { get; set; }
        public string DanfeKey { get; set; }
    }
}
