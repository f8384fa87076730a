/*
 * Calls the benefits provider in three steps. OAuth posts the client ID and the application's API
 * URL, then takes the grant code out of the redirect_uri in the response. AccessToken exchanges
 * that code for a token, rebuilding the shared RestClient with basic auth made from the client ID
 * and the configured secret. Leads posts the company and contact data with the client ID and token
 * as headers. Each method logs its request, times the call, and on an unsuccessful response logs
 * the status and body under a new GUID reference and throws. Because restClient is replaced in
 * AccessToken, a Leads call made after it on the same instance goes through the authenticated
 * client.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.Vr;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;

namespace RalsaZo.Business.Partners.Vr
{
    /// <summary>
    /// REST client for the benefits provider: a grant code, an access token and a lead submission,
    /// each logged with timing.
    /// </summary>
    public class VrApiClient
    {
        /// <summary>
        /// AccessToken replaces this field, so the client a later call uses depends on whether
        /// AccessToken has already run on this instance.
        /// </summary>
        private RestClient restClient;
        private ILogger logger;
        
        public VrApiClient(ILogger logger)
        {
            this.logger = logger;
            // The base URL comes from the Vr:Url setting, and the JSON Content-Type default header
            // applies to every request this client sends.
            this.restClient = new RestClient(RalsaZo.Library.Configuration.GetString("Vr:Url"));
            this.restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        public string OAuth(string clientID)
        {
            string resource = $"oauth/grant-code";
            RestRequest apiRequest = new RestRequest(resource, Method.Post);
            string logDescription = $"Vr -- {resource} -- {apiRequest.Method.ToString()}";
            // The redirect_uri sent here is the application's API URL for the current environment;
            // the redirect_uri in the response is parsed at the end of this method for the code.
            OAuthRequest oAuthRequest = new OAuthRequest()
            {
                client_id = clientID,
                redirect_uri = Application.GetApiUrl(Application.GetEnvironment(), 1, 1)
            };
            string contentBodyStr = JsonHelper.Serialize(oAuthRequest);
            apiRequest.AddJsonBody(contentBodyStr);
            
            // The full request body, client ID included, is logged here, unlike AccessToken, which
            // logs only grant_type.
            logger.WriteEvent($"{logDescription} -- Request", $"Content: {contentBodyStr}");
            
            // The stopwatch starts just before Execute, so the logged milliseconds measure the
            // HTTP round trip.
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<OAuthResponse> response = this.restClient.Execute<OAuthResponse>(apiRequest);
            if (!response.IsSuccessful)
            {
                // The same fresh GUID goes into both the log title and the log body, but not into
                // the thrown message.
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                
                // Unlike the e-signature client, failures here throw, so SendData stops at the
                // first failed step.
                throw new Exception($"Não foi possível autenticar -- {response.ErrorException}");
            }

            logger.WriteEvent($"{logDescription} -- OK",
                $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(),
                stopwatch.ElapsedMilliseconds);
            
            // Takes the text after the first '='; a URI without '=' throws IndexOutOfRange, and a
            // later '=' truncates the code.
            return response.Data.redirect_uri.Split('=')[1];
        }

        /// <summary>
        /// The code is the value OAuth returns; it is sent with grant_type "authorization_code" to
        /// get the token.
        /// </summary>
        public AcessTokenResponse AccessToken(string clientID, string code)
        {
            string resource = $"oauth/access-token";
            RestRequest apiRequest = new RestRequest(resource, Method.Post);
            // Sets basic auth on the shared client, so every later request from this instance also
            // carries these credentials.
            this.restClient = new RestClient(new RestClientOptions(RalsaZo.Library.Configuration.GetString("Vr:Url")) { Authenticator = new HttpBasicAuthenticator(clientID, RalsaZo.Library.Configuration.GetString("Vr:ClientSecret")) });
            // The rebuilt client does not carry the default header set in the constructor, so
            // Content-Type is added again here.
            this.restClient.AddDefaultHeader("Content-Type", "application/json");
            string logDescription = $"Vr -- {resource} -- {apiRequest.Method.ToString()}";
            AcessTokenRequest oAuthRequest = new AcessTokenRequest()
            {
                grant_type = "authorization_code",
                code = code
            };
            string contentBodyStr = JsonHelper.Serialize(oAuthRequest);
            apiRequest.AddJsonBody(contentBodyStr);
            
            // Only grant_type is logged so the authorization code stays out of the log.
            logger.WriteEvent($"{logDescription} -- Request", $"Content: grant_type={oAuthRequest.grant_type}");
            
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<AcessTokenResponse> response = this.restClient.Execute<AcessTokenResponse>(apiRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                
                throw new Exception($"Não foi possível autenticar -- {response.ErrorException}");
            }

            // The response content is deliberately not logged because it holds the access token.
            logger.WriteEvent($"{logDescription} -- OK",
                $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(),
                stopwatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Both clientID and accessToken travel as request headers; domain is used only to build
        /// the lead's website URL.
        /// </summary>
        public void Leads(string clientID, string accessToken, Models.Person.Company company, Models.Person.User person, string domain)
        {
            string resource = "gestao-lead/v1/leads";
            RestRequest apiRequest = new RestRequest(resource, Method.Post);
            string logDescription = $"Vr -- {resource} -- {apiRequest.Method.ToString()}";
            Lead lead = new Lead()
            {
                websiteLead = $"https://{domain}.app.example/",
                ipOrigem = "",
                empresa = new Models.Partners.Vr.Company()
                {
                    razaoSocialEmpresa = company.Name,
                    cnpj = Application.OnlyNumbers(company.CNPJ)
                },
                contato = new Contact()
                {
                    primeiroNomeContato = person.Name,
                    ultimoNomeContato = "",
                    telefoneContatoPrimario = person.Phone,
                    email = person.Email
                },
                campanha = new Models.Partners.Vr.Campaign()
                {
                    
                }
            };
            // Headers are added per request, so they are not kept on the shared client for later
            // calls.
            apiRequest.AddHeader("client_id", clientID);
            apiRequest.AddHeader("access_token", accessToken);
            string contentBodyStr = JsonHelper.Serialize(lead);
            apiRequest.AddJsonBody(contentBodyStr);
            
            // The logged body includes the contact's name, phone and email.
            logger.WriteEvent($"{logDescription} -- Request", $"Content: {contentBodyStr}");
            
            Stopwatch stopwatch = Stopwatch.StartNew();

            // The response is typed as AcessTokenResponse but its data is never read; only success
            // and status matter.
            RestResponse<AcessTokenResponse> response = this.restClient.Execute<AcessTokenResponse>(apiRequest);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                
                // Leads returns nothing on success, so this exception is its only failure signal.
                throw new Exception($"Não foi possível enviar lead -- {response.ErrorException}");
            }

            logger.WriteEvent($"{logDescription} -- OK",
                $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(),
                stopwatch.ElapsedMilliseconds);
        }
    }
}
