/*
 * Base response holding an optional error whose code and description are both nullable strings.
 */
namespace RalsaZo.Models.Partners.Zendesk.WhatsApp
{
    public class BaseResponse
    {
        public Error? error { get; set; }
    }

    public class Error
    {
        public string? code { get; set; }
        public string? description { get; set; }
    }
}
