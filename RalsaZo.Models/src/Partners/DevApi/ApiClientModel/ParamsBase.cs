/*
 * Login fields that the partner Params classes inherit and extend with their own credentials.
 */
namespace RalsaZo.Models.Partners.DevApi.ApiClientModel
{
    public class ParamsBase
    {
        public string RALSAZO_DOMAIN { get; set; }
        public string RALSAZO_LOGIN { get; set; }
        public string RALSAZO_PASSWORD { get; set; }
        public string RALSAZO_LOGIN_TYPE { get; set; }
    }
}
