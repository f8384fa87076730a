/*
 * Wraps a single user identifier string.
 */
namespace RalsaZo.Models.Partners.Serasa
{
    public class SerasaUserID
    {
        public string Id { get; set; }
    }
}
