/*
 * Holds an InstallID with a RepostUrl and a Token, all set from outside.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class WebHookRepostConfig
    {
        public int InstallID { get; set; }
        public string RepostUrl { get; set; }
        public string Token { get; set; }
    }
}
