/*
 * Lookup of one billet by integer document number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletGetByIdRequest : BaseApiRequest
    {
        public int DocumentNumber { get; set; }
    }
}
