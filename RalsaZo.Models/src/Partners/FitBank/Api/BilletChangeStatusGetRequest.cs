/*
 * Status query for a billet change by protocol number and a tax number held as a long.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletChangeStatusGetRequest : BaseApiRequest
    {
        public long TaxNumber { get; set; }
        public int ProtocolNumber { get; set; }        
    }
}
