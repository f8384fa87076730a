using RalsaZo.Library;
using RalsaZo.Models.Google;
using RalsaZo.Utils;
using System;
using System.Net;
using RestSharp;

namespace RalsaZo.Business.Partners
{
    public static class GoogleUtils
    {
        /// <summary>
        /// Busca as informações de um AccessToken do Google
        /// </summary>
        /// <param name="accessToken">Token de acesso, necessário permissão email</param>
        public static GoogleAccessTokenInfo GetAccessTokenInfo(string accessToken)
        {
            var baseUrl = $"https://www.googleapis.com/oauth2/v3";
            var url = $"tokeninfo?access_token={accessToken}";
            try
            {
                var httpClient = new RestSharp.RestClient(baseUrl);

                var request = new RestSharp.RestRequest(url, RestSharp.Method.Get);
                var response = httpClient.Execute(request);

                if (response.StatusCode != HttpStatusCode.OK)
                    throw new InvalidOperationException($"HttpStatus: {(int)response.StatusCode} -- Error: {response.ErrorMessage} -- Content: {response.Content.MaxLength(1000)}");

                if (string.IsNullOrEmpty(response.Content))
                    throw new InvalidOperationException("Json não retornado");

                return JsonHelper.Deserialize<GoogleAccessTokenInfo>(response.Content);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao obter os dados do AccessToken do Google -- Url: {baseUrl}/{url} -- {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Valida se um AccessToken do Google pertence a um determinado UserID
        /// </summary>
        /// <param name="accessToken">Token de acesso, necessário permissão email</param>
        /// <param name="userID">Identificador do usuário, caso seja passado será verificado sua correspondência</param>
        /// <param name="email">E-mail do usuário, caso seja passado será verificado sua correspondência</param>
        public static bool ValidateGoogleAccessToken(string accessToken, string userID, string email)
        {
            try
            {
                var accessTokenInfo = GetAccessTokenInfo(accessToken);

                if (!string.IsNullOrEmpty(userID) && !string.Equals(accessTokenInfo.UserID, userID, StringComparison.CurrentCultureIgnoreCase))
                    return false;

                if (!string.IsNullOrEmpty(email) && !string.Equals(accessTokenInfo.Email, email, StringComparison.CurrentCultureIgnoreCase))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro na validação do accessToken do Google -- {ex.Message}", ex);
            }
        }
    }
}
