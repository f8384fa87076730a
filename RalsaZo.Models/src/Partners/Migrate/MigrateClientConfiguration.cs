using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Migrate
{
    /// <summary>
    /// Holds an access token, an EmpAK value and a crypt key for the Migrate client.
    /// </summary>
    public class MigrateClientConfiguration
    {
        public string AccessToken { get; set; }

        public string EmpAK { get; set; }

        public string CryptKey { get; set; }
    }
}
