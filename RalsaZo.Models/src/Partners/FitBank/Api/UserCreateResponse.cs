/*
 * Response for user creation that adds Login and Senha strings to the shared Success, Message and
 * Validation fields.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class UserCreateResponse : BaseApiResponse
    {
        public string Login { get; set; }
        public string Senha { get; set; }
    }
}
