/*
 * Fields that can change on an existing boleto. Here value is decimal?, unlike in the create
 * request, so leaving it null gives no amount instead of zero.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoUpdateRequest
    {
        public decimal? value { get; set; }
        public string dueDate { get; set; }
        public BoletoDiscount discount { get; set; }
        public BoletoInterest interest { get; set; }
        public BoletoFine fine { get; set; }
        public int? guarantorIdentificationType { get; set; }
        public string guarantorName { get; set; }
        public string guarantorIdentification { get; set; }
    }
}
