/*
 * Generation result giving a document number and a URL.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutGenerateResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
        public string Url { get; set; }
    }
}
