/*
 * Result of a billet change, returning an integer protocol number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletChangeResponse : BaseApiResponse
    {
        public int ProtocolNumber { get; set; }
    }
}
