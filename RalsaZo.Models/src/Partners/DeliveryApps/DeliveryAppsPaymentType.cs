/*
 * Maps a partner's payment type id and name to a local PaymentTypeID and PaymentConditionID. Both
 * local ids are nullable, so a row can exist without them.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsPaymentType
    {
        public int DeliveryAppsPaymentTypeID { get; set; }
        public PartnersEnum Partner { get; set; }
        public string PartnerPaymentTypeID { get; set; }
        public string PartnerPaymentTypeName { get; set; }
        public int? PaymentTypeID { get; set; }
        public int? PaymentConditionID { get; set; }
    }
}
