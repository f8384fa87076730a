/*
 * Flat row for one devolution with typed values: a DateTime Date, decimal CouponTotal and
 * DevolutionValue, and int codes.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportAccountingDevolutionDb
    {
        public int PdvNumber { get; set; }
        public int UserEmployeeCode { get; set; }
        public int CouponID { get; set; }
        /// <summary>
        /// CouponNumber is a long while CouponID is an int, so the number can exceed the int range.
        /// </summary>
        public long CouponNumber { get; set; }
        public int DevolutionID { get; set; }
        public string DevolutionTypeExternalCode { get; set; }
        public DateTime Date { get; set; }
        public decimal CouponTotal { get; set; }
        public decimal DevolutionValue { get; set; }
    }
}
