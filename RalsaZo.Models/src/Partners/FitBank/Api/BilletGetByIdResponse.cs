/*
 * Single billet lookup result, with its details wrapped in Boleto.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletGetByIdResponse : BaseApiResponse
    {
        public BilletInInfo Boleto { get; set; }
    }
}
