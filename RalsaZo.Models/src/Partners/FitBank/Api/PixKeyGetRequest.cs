/*
 * Extends BaseApiRequest with a TaxNumber string; nothing here checks its format.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixKeyGetRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
    }
}
