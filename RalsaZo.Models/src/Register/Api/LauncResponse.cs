/*
 * Register BaseResponse extended with a single Token string.
 */
namespace RalsaZo.Models.Register.Api
{
    public class LauncResponse : BaseResponse
    {
        public string Token { get; set; }
    }
}
