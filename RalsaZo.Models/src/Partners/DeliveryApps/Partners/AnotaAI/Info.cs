/*
 * Wraps a docs list of Doc, which is null until assigned.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Partners.AnotaAI
{
    public class Info
    {
        public System.Collections.Generic.List<Doc> docs { get; set; }
    }
}
