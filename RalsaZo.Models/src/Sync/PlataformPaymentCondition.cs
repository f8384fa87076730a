/*
 * Describes one platform payment condition: name, alias, installment count, and day counts for the
 * first interval, later intervals and receipt.
 */
namespace RalsaZo.Models.Sync
{
    using Newtonsoft.Json;
    public class PlataformPaymentCondition
    {
        public int PlataformPaymentConditionID { get; set; }
        public int PlataformID { get; set; }
        /// <summary>
        /// These three links are nullable, so any of them may be left unset.
        /// </summary>
        public int? PaymentTypeID { get; set; }
        public int? PlataformPaymentTypeID { get; set; }
        public int? PaymentConditionID { get; set; }
        public string Name { get; set; }
        public int InstallmentsQuantity { get; set; }
        public int IntervalFirstDay { get; set; }
        public int IntervalDays { get; set; }
        public int ReceiveDays { get; set; }
        public string Alias { get; set; }
    }
}
