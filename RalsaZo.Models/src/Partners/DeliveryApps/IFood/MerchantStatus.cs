/*
 * Pairs an available flag with a list of Validation entries, each of which wraps one Message.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class MerchantStatus
    {
        public bool available { get; set; }
        public System.Collections.Generic.List<Validation> validations { get; set; }
    }

    public class Validation
    {
        public Message message { get; set; }
    }
}
