/*
 * Body for creating a boleto: payer, value, due date and terms, with optional discount, interest
 * and fine objects and guarantor details. receiptLimitDays and guarantorIdentificationType are
 * nullable ints, so they stay null rather than defaulting to zero when not set.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoCreateRequest
    {
        public BoletoClient client { get; set; }
        public decimal value { get; set; }
        public string dueDate { get; set; }
        public string speciesCode { get; set; }
        public string description { get; set; }
        public int? receiptLimitDays { get; set; }
        public BoletoDiscount discount { get; set; }
        public BoletoInterest interest { get; set; }
        public BoletoFine fine { get; set; }
        public string billingNumber { get; set; }
        public string externalId { get; set; }
        public int? guarantorIdentificationType { get; set; }
        public string guarantorName { get; set; }
        public string guarantorIdentification { get; set; }
    }
}
