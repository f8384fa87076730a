/*
 * Holds a token reply; expire_date, expires_in and create_date are stored separately, and nothing
 * here derives one from another, so they can disagree.
 */
using System;
namespace RalsaZo.Models.Partners.FourReal
{
    public class TokenResponse
    {
        public string access_token { get; set; }
        public DateTime expire_date { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; }
        public DateTime create_date { get; set; }
    }
}
