/*
 * Holds an account's ids, login, access token and two links, all strings with no checks.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipAccount
    {
        public string ChangePasswordLink { get; set; }
        public string MoipId { get; set; }
        public string Login { get; set; }
        public string AccessToken { get; set; }
        public string ChannelId { get; set; }
        public string SelfLink { get; set; }
    }
}
