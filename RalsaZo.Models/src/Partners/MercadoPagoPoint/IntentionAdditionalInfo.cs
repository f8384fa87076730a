/*
 * Holds an external reference string and a print-on-terminal flag, false by default.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class IntentionAdditionalInfo
    {
        public string external_reference { get; set; }
        public bool print_on_terminal { get; set; }
    }
}
