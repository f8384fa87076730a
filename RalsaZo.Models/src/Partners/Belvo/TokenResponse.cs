/*
 * Adds access and refresh token strings to the BaseResponse fields.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class TokenResponse:BaseResponse
    {
        public string access { get; set; }
        public string refresh { get; set; }
    }
}
