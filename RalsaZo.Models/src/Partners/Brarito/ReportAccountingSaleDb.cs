/*
 * One payment row with a decimal PaymentValue and an int ClientNumber, held as typed values rather
 * than text.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class ReportAccountingSaleDb
    {
        public int PdvNumber { get; set; }
        public string PaymentTypeExternalCode { get; set; }
        public string Operator { get; set; }
        public decimal PaymentValue { get; set; }
        public int ClientNumber { get; set; }
    }
}
