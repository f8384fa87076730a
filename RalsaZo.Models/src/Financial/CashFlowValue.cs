/*
 * One cash-flow cell, tying a CashFlowColumnID and a CashFlowRowID to a decimal amount, with a
 * ReadOnly flag; it holds only data.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class CashFlowValue
    {
        [Key]
        public int CashFlowValueID { get; set; }
        public int CashFlowColumnID { get; set; }
        public int CashFlowRowID { get; set; }
        public decimal Value { get; set; }
        public bool ReadOnly { get; set; }
    }
}
