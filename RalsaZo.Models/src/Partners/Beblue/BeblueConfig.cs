/*
 * Beblue API address and key, as two plain settable strings.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueConfig
    {
        public string apiUrl { get; set; }
        public string apiKey { get; set; }
    }
}
