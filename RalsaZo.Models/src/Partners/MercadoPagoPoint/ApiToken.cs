using Newtonsoft.Json;
using System;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    /// <summary>
    /// OAuth token pair with its expiry time.
    /// </summary>
    public class ApiToken
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime ExperiesAt { get; set; }

        /// <summary>
        /// Compared in local time. A token built without an expiry holds DateTime.MinValue and
        /// always reads as expired.
        /// </summary>
        public bool IsExpired { get => DateTime.Now > ExperiesAt; }

        /// <summary>
        /// Lets Newtonsoft.Json bind the properties directly.
        /// </summary>
        [JsonConstructor]
        public ApiToken() { }

        public ApiToken(string accessToken, string refreshToken, DateTime experiesAt)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ExperiesAt = experiesAt;
        }

        /// <summary>
        /// Construtor criando ExperiesAt de acordo com os segundos do parametro experiesInSeconds deduzindo a tolerância em segundos.
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="refreshToken"></param>
        /// <param name="experiesInSeconds"></param>
        /// <param name="toleranceInSeconds"></param>
        public ApiToken(string accessToken, string refreshToken, int experiesInSeconds, int toleranceInSeconds = 0)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            // The tolerance marks the token expired early. For example, 3600 seconds with a
            // tolerance of 300 expires in 3300 seconds.
            ExperiesAt = DateTime.Now.AddSeconds(experiesInSeconds - toleranceInSeconds);
        }
    }
}
