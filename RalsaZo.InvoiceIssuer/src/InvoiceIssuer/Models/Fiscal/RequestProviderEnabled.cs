/*
 * Pair of city and state codes, both 0 when unset.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class RequestProviderEnabled
    {
        public int CityCode { get; set; }
        public int StateCode { get; set; }
    }
}
