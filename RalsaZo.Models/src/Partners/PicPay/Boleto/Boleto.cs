/*
 * A boleto as the service returns it. It has the fields of BoletoCreateRequest plus correlationId,
 * status, barCode and digitableLine, which the create request does not carry.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class Boleto
    {
        public string correlationId { get; set; }
        public string status { get; set; }
        public BoletoClient client { get; set; }
        public decimal value { get; set; }
        /// <summary>
        /// dueDate is a string, not a DateTime, so it keeps whatever format the JSON carries;
        /// nothing here parses it.
        /// </summary>
        public string dueDate { get; set; }
        public string speciesCode { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Nullable, so a missing limit stays null instead of becoming zero.
        /// </summary>
        public int? receiptLimitDays { get; set; }
        public BoletoDiscount discount { get; set; }
        public BoletoInterest interest { get; set; }
        public BoletoFine fine { get; set; }
        public string billingNumber { get; set; }
        public string externalId { get; set; }
        public int? guarantorIdentificationType { get; set; }
        public string guarantorName { get; set; }
        public string guarantorIdentification { get; set; }
        public string barCode { get; set; }
        public string digitableLine { get; set; }
    }
}
