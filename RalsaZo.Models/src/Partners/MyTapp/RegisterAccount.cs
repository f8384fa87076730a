/*
 * Nests MyTappConfig, whose only member is a token string, inside RegisterAccount.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class RegisterAccount
    {
        public MyTappConfig myTappConfig { get; set; }
    }

    public class MyTappConfig
    {
        public string token { get; set; }
    }
}
