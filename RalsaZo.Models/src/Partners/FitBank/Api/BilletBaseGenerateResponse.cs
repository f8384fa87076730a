/*
 * Common billet generation result: URL, entry id and a document number held as a string.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletBaseGenerateResponse : BaseApiResponse
    {
        public string Url { get; set; }
        public string EntryId { get; set; }
        public string DocumentNumber { get; set; }
    }
}
