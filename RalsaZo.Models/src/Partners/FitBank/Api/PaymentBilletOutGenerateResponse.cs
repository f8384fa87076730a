/*
 * Billet payment result with a document number, an optional entry id, a URL and an exists flag.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PaymentBilletOutGenerateResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
        public int? EntryId { get; set; }
        public string Url { get; set; }
        public bool Exists { get; set; }
    }
}
