/*
 * Holds an access token, its refresh token, its type and its lifetime in expiresIn. It also has
 * the Error slot it inherits from BaseModel.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class AccessToken : BaseModel
    {
        public int expiresIn { get; set; }
        public string refreshToken { get; set; }
        public string accessToken { get; set; }
        public string type { get; set; }
    }
}
