/*
 * Pairs a tag with a url, the same shape as Tag in the Purchase namespace.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioOptionsTag
    {
        public string tag { get; set; }
        public string url { get; set; }
    }
}
