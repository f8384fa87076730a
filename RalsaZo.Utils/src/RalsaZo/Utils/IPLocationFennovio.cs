/*
 * Holds an injected HttpClient; the protected parameterless constructor leaves it null for derived
 * types.
 */
using System.Net.Http;

namespace RalsaZo.Utils
{
    public class IPLocationFennovio
    {
        private readonly HttpClient httpClient;

        protected IPLocationFennovio() { }

        public IPLocationFennovio(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }
    }
}
