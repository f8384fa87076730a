/*
 * Records one status reading of a payment intention as both text and enum, built from either form.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentStatus
    {
        public PaymentStatus(string id, System.DateTime createdOn, string status, Payment paymentResponse)
        {
            Id = id;
            CreatedOn = createdOn;
            Status = status;
            // Case-sensitive parse, unlike BuildPaymentRefund; digit text such as "3" also parses,
            // while failure or null leaves the enum's zero value and Status keeps the original
            // text, so the two can disagree.
            System.Enum.TryParse(status, out PaymentIntentionStatus statusEnum);
            StatusEnum = statusEnum;
            PaymentResponse = paymentResponse;
        }

        public PaymentStatus(string id, System.DateTime createdOn, PaymentIntentionStatus status, Payment paymentResponse)
        {
            Id = id;
            CreatedOn = createdOn;
            // Yields the member name, or digits such as "7" for a value the enum does not define.
            Status = status.ToString();
            StatusEnum = status;
            PaymentResponse = paymentResponse;
        }

        public System.DateTime CreatedOn { get; set; }
        public PaymentIntentionStatus StatusEnum { get; set; }
        public Payment PaymentResponse { get; set; }
        public string Id { get; set; }
        public string Status { get; set; }
    }
}
