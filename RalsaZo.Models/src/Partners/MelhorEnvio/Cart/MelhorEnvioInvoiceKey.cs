/*
 * Holds a single string key with no format check.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio.Cart
{
    public class MelhorEnvioInvoiceKey
    {
        public string key { get; set; }
    }
}
