/*
 * Extends the base configuration with a customer id and developer token, both plain strings.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsConfiguration : GoogleConfiguration
    {

        public string CustomerId { get; set; }
        public string DeveloperToken { get; set; }

    }
}
