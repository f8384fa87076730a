/*
 * Defines plain data shapes nested in a class with no methods. One is a login response holding
 * tokens and their expiry times. One is a checkout request built from an order and a shopper. One
 * is a checkout response that echoes those back with state, links and fees. The lowercase
 * snake_case property names match fields spelled the same way when serialized by name.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.PagaLeve;

namespace RalsaZo.Business.Partners.PagaLeve
{
    public class PagaLeveApi
    {
        [IgnoreAngularGenerator]
        internal class AuthResponse
        {
            public string token { get; set; }
            public string refresh_token { get; set; }
            /// <summary>
            /// Expiry times stay raw strings, so parsing or comparing them must happen wherever
            /// they are used.
            /// </summary>
            public string expiration_date { get; set; }
            public string refresh_token_expiration_date { get; set; }
        }

        [IgnoreAngularGenerator]
        internal class CheckoutRequest
        {
            public Order order { get; set; }
            public Shopper shopper { get; set; }
            public string approve_url { get; set; }
            public string cancel_url { get; set; }
            public bool is_pix_upfront { get; set; }
            public string webhook_url { get; set; }
        }

        [IgnoreAngularGenerator]
        internal class CheckoutResponse
        {
            public string id { get; set; }
            public string expiration { get; set; }
            public string redirect_url { get; set; }
            public string checkout_url { get; set; }
            public Shopper shopper { get; set; }
            public Order order { get; set; }
            /// <summary>
            /// Money amounts use decimal, which avoids binary floating-point rounding.
            /// </summary>
            public decimal cashback_amount { get; set; }
            public string merchant_id { get; set; }
            public string state { get; set; }
            public string cancel_url { get; set; }
            public string approve_url { get; set; }
            public string timestamp { get; set; }
            public bool is_pix_upfront { get; set; }
            public string qr_code { get; set; }
            public decimal customer_service_fee { get; set; }
        }
    }
}
