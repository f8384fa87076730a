/*
 * Token request carrying grant_type, client_id and client_secret as plain strings.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class BrinksMateraAuthRequest
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
    }
}
