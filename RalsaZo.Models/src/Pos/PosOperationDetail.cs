/*
 * Holds one payment-type line of a POS operation, with its calculated, manual, conferred and
 * balance values and a coupon count.
 */
namespace RalsaZo.Models.Pos
{
    public class PosOperationDetail
    {
        public int PosOperationDetailID { get; set; }
        public int PosOperationID { get; set; }
        public int PosPaymentTypeID { get; set; }
        public string PosPaymentType { get; set; }
        public string PosOperationType { get; set; }
        public string OperatorName { get; set; }
        public int CountCoupon { get; set; }
        public bool IsCredit { get; set; }
        /// <summary>
        /// These values are double, while ImediateValue and FutureValue are decimal. Using both
        /// kinds in one calculation needs an explicit cast.
        /// </summary>
        public double PosOperationValue { get; set; }
        public double PosOperationManualValue { get; set; }
        public double PosOperationBalance { get; set; }
        public decimal ImediateValue { get; set; }
        public decimal FutureValue { get; set; }
        public double PosOperationConferredValue { get; set; }
        public double PosOperationBalanceConferred { get; set; }
    }
}
