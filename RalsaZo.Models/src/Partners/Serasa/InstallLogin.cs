/*
 * Identifies a login by a business ID wrapper and a user ID wrapper.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class InstallLogin
    {
        public SerasaBusinessID Business { get; set; }
        public SerasaUserID User { get; set; }
    }
}
