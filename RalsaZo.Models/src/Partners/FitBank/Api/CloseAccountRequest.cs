/*
 * Request to close an account: a tax number plus an integer justification code.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class CloseAccountRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }

        public int Justification { get; set; }
    }
}
