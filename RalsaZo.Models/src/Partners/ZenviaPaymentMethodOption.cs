/*
 * Describes a payment option by its name, code and image.
 */
namespace RalsaZo.Models.Partners
{
    public class ZenviaPaymentMethodOption
    {
        public string Name { get; set; }

        public int Code { get; set; }

        public string Image { get; set; }
    }
}
