/*
 * Holds an invoice's number, series and key as strings, all null until set.
 */
namespace RalsaZo.Models.Purchase
{
    public class ExternalInvoice
    {
        public string number { get; set; }

        public string series { get; set; }

        public string key { get; set; }
    }
}
