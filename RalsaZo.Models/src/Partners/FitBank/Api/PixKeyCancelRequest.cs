/*
 * Adds TaxNumber and PixKey strings to the inherited BaseApiRequest fields.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixKeyCancelRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string PixKey { get; set; }
    }
}
