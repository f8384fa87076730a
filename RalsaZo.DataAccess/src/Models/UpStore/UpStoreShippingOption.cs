/*
 * Holds one shipping choice: a method, an integer value and a number of delivery days.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStoreShippingOption
    {
        public UpStoreShippingMethodsEnum Method { get; set; }
        public int Value { get; set; }
        public int DeliveryDays { get; set; }
    }
}
