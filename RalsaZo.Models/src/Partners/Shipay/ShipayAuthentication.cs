/*
 * Keeps an access token, its refresh token and the time the access token was created.
 */
using System;

namespace RalsaZo.Models.Partners.Shipay
{

    public class ShipayAuthentication
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime DateCreatedAccessToken { get; set; }
    }
}
