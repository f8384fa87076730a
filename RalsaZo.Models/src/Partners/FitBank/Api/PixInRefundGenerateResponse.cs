/*
 * Refund generation result with a document number, a URL and an already-exists flag.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInRefundGenerateResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
        public string Url { get; set; }
        public bool AlreadyExists { get; set; }
    }
}
