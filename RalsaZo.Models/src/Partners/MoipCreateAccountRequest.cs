/*
 * Account creation payload combining email, person and company sections; the constructor presets
 * Type to "MERCHANT", which callers can still overwrite.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipCreateAccountRequest
    {
        public MoipEmail Email { get; set; }
        public MoipPerson Person { get; set; }
        public MoipCompany Company { get; set; }
        public string Type { get; set; }

        public MoipCreateAccountRequest()
        {
            Type = "MERCHANT";
        }
    }
}
