/*
 * Calls the Tokeen partner HTTP API: it logs in for an access token, then registers companies,
 * users and financial obligations by POSTing JSON built from local models. Each method creates its
 * own RestClient and sends to a path under the configured base URL. Every call except Auth sends
 * the access token held in ConfigAuth as a Bearer header. A failed response goes to OnError, which
 * logs the exchange and then always throws. Before that, the company and user calls check
 * getTokeenApiErrorResponse for one tolerated error code and return that body instead. Successful
 * bodies are deserialized and wrapped with the serialized request and the raw content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Tokeen;
using RalsaZo.Utils;
using RestSharp;
using RalsaZo.Library;
using System.Text;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Partners.Tokeen
{
    using RalsaZo.InvoiceIssuer.Utility.Tools;
    public class TokeenApiClient : ITokeenApiClient
    {
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Used for the company payload log written before sending and by OnError for every failed
        /// call.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// The partner base URL, read from "Tokeen:Url"; every
        /// endpoint path is appended to it.
        /// </summary>
        private readonly string TokeenUrl = Library.Configuration.GetString("Tokeen:Url", null, true);

        public TokeenApiClient(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Obtem o AccessToken da aplicacao.
        /// </summary>
        /// <param name="email">login da aplicacao</param>
        /// <param name="password">senha da aplicacao</param>
        /// <returns></returns>
        public AuthResponse Auth(string email, string password)
        {
            // A new client is made on each call, and the request carries the absolute URL, so the
            // client needs no base address.
            var client = new RestClient();

            var request = new RestRequest($"{TokeenUrl}/api/login", Method.Post);
            var jsonBody = new
            {
                email = email,
                password = password
            };

            request.AddJsonBody(jsonBody, "application/json");

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                // The logged body replaces the password with a fixed mask, and because OnError
                // always throws, the deserialization below runs only for successful responses.
                OnError(response, "Auth - API error response", JsonHelper.Serialize(new { email = email, password = "***" }), MethodInfo.GetCurrentMethod());
            }

            var result = JsonHelper.Deserialize<AuthResponse>(response.Content);

            return result;
        }

        public TokeenServiceResponse<CompanyPostResponse> RequestCompanyService(UserAccount account, ConfigAuth configAuth)
        {

            var client = new RestClient();

            var uri = $"{TokeenUrl}/api/empresas/parceiros";
            var request = new RestRequest(uri, Method.Post);

            // An empty or null Complement is sent as the literal text "NaN". A null CardBrandList
            // is replaced by a fixed two-entry list, while an empty but non-null list is sent as
            // it is.
            var json = new TokeenCompany
            {
                empresa = new TokeenEmpresa
                {
                    codigoExterno = account.CompanyRalsaZoCode,
                    cnpj = account.CNPJ.GetNumericCharacters(),
                    razaoSocial = account.CorporateName,
                    nomeFantasia = account.AlternativeName,
                    endereco = new TokeenEndereco
                    {
                        cep = account.ZipCode.GetNumericCharacters(),
                        logradouro = account.PublicPlace,
                        numero = account.Number,
                        complemento = string.IsNullOrEmpty(account.Complement) ? "NaN" : account.Complement,
                        bairro = account.District,
                        cidade = account.City,
                        estado = account.State
                    },
                    credenciadores = account.Acquirers,
                    Arranjos = account.CardBrandList != null
                        ? account.CardBrandList
                        : new List<string>() { "MCC", "VCC" }
                }
            };

            request.AddHeader("Authorization", $"Bearer {configAuth.accessToken}");
            request.AddJsonBody(json, "application/json");
            // This string is used only for the log line below; the request body itself comes from
            // AddJsonBody.
            var jsonRequest = JsonHelper.Serialize(json);
            
            // The full company payload is written to the log before every send.
            logger.WriteMessage("RequestCompanyService", $"RequestCompanyService: - {jsonRequest}", MethodBase.GetCurrentMethod());

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                // This is null when the error body is empty or cannot be parsed, and the call then
                // falls straight through to OnError.
                var apiError = getTokeenApiErrorResponse(response);
                if (apiError != null)
                {
                    // Any error entry with code EMP052 turns the failure into a normal return: the
                    // same error content is deserialized as CompanyPostResponse and OnError is
                    // skipped.
                    if (apiError.erros != null && apiError.erros.Any(err => err.codigo == "EMP052"))
                    {
                        var result = JsonHelper.Deserialize<CompanyPostResponse>(response.Content);

                        // The second argument is the serialized RestRequest object, not the JSON
                        // payload.
                        return new TokeenServiceResponse<CompanyPostResponse>(result, JsonHelper.Serialize(request), response.Content);
                    }
                }

                // OnError always throws, so the lines below run only when IsSuccessful is true.
                OnError(response, "Tokeen - RequestCompanyService - API error response", JsonHelper.Serialize(json), MethodInfo.GetCurrentMethod());
            }

            var success = JsonHelper.Deserialize<CompanyPostResponse>(response.Content);
            return new TokeenServiceResponse<CompanyPostResponse>(success, JsonHelper.Serialize(request), response.Content);
        }

        public TokeenServiceResponse<UserPostResponse> RequestUserService(UserAccount account, ConfigAuth configAuth)
        {
            var client = new RestClient();

            var uri = $"{TokeenUrl}/api/usuario/parceiros";
            var request = new RestRequest(uri, Method.Post);

            // CPF and Phone go through GetNumericCharacters. Unlike the company call, this payload
            // is not logged before sending.
            var user = new TokeenUser
            {
                usuario = new TokeenUsuario
                {
                    codigoExterno = account.UserRalsaZoCode,
                    codigoExternoEmpresa = account.CompanyRalsaZoCode,
                    cpf = account.CPF.GetNumericCharacters(),
                    email = account.Email,
                    nome = account.Name,
                    telefone = account.Phone.GetNumericCharacters()
                }
            };


            request.AddHeader("Authorization", $"Bearer {configAuth.accessToken}");
            request.AddJsonBody(user, "application/json");
            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                var apiError = getTokeenApiErrorResponse(response);
                if (apiError != null)
                {
                    // USR010 plays the same role here that EMP052 plays for companies.
                    if (apiError.erros != null && apiError.erros.Any(err => err.codigo == "USR010"))
                    {
                        var result = JsonHelper.Deserialize<UserPostResponse>(response.Content);

                        return new TokeenServiceResponse<UserPostResponse>(result, JsonHelper.Serialize(request), response.Content);
                    }
                }
                OnError(response, "Tokeen - RequestUserService - API error response", JsonHelper.Serialize(user), MethodInfo.GetCurrentMethod());
            }

            var success = JsonHelper.Deserialize<UserPostResponse>(response.Content);

            return new TokeenServiceResponse<UserPostResponse>(success, JsonHelper.Serialize(request), response.Content);
        }

        public TokeenServiceResponse<ObligationPostAPIResponse> RequestServiceObligation(Obligation obligation, string cnpjAncora, ConfigAuth configAuth)
        {
			// The cnpjAncora argument is sent as given, while the customer CNPJ and buyer CPF
			// taken from the obligation go through GetNumericCharacters.
			string uri = $"{TokeenUrl}/api/obrigacoesFinanceiras/parceiros";
			var cpf = obligation.CPF.GetNumericCharacters();
            var cnpj = obligation.CNPJ.GetNumericCharacters();

            var client = new RestClient();            
            var request = new RestRequest(uri, Method.Post);
            // All three dates are sent as yyyy-MM-dd strings through DateFormatter, and TotalValue
            // is passed through unformatted.
            var jsonObligation = new TokeenObligation
            {
                obrigacaoFinanceira = new TokeenObrigacaofinanceira
                {
                    codigoExterno = obligation.ExternalCode,
                    codigoIdentificadorDaCompra = obligation.PurchaseIdentifierCode,
                    tipo = obligation.Type,
                    dataVencimento = DateFormatter(obligation.DueDate),
                    valor = obligation.TotalValue,
                    identificacao = obligation.Identification,
                    dataCompra = DateFormatter(obligation.PurchateDate),
                    PrazoPagamento = DateFormatter(obligation.PaymentDate),
                    cnpjAncora = cnpjAncora,
                    cnpjCliente = cnpj,
                    descricao = obligation.Description,
                    cpfUsuarioComprador = cpf,
                }
            };

            request.AddHeader("Authorization", $"Bearer {configAuth.accessToken}");
            request.AddJsonBody(jsonObligation, "application/json");
            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                // No error code is tolerated here, so any failure ends in the exception thrown by
                // OnError.
                OnError(response, "Tokeen - RequestServiceObligation - API error response", JsonHelper.Serialize(jsonObligation), MethodInfo.GetCurrentMethod());
            }

            var success = JsonHelper.Deserialize<ObligationPostAPIResponse>(response.Content);

            return new TokeenServiceResponse<ObligationPostAPIResponse>(success, JsonHelper.Serialize(request), response.Content);
        }

        /// <summary>
        /// Keeps only the calendar date and drops the time of day. Month and day are zero-padded to
        /// two digits, so the third month comes out as 03.
        /// </summary>
        private string DateFormatter(DateTime datetime)
        {
            var dt = datetime.ToString("yyyy-MM-dd");

            return dt;
        }

        /// <summary>
        /// Logs a failed call and then throws an Exception whose message joins the status code and
        /// each error text from the body, separated by &lt;br&gt;.
        /// </summary>
        void OnError(RestResponse restResponse, string message, string jsonRequest, MethodBase method)
        {
            // These "?" placeholders remain if reading the request details throws. That exception
            // is swallowed so the log is still written.
            var URL = "?";
            var Method = "?";
            var jsonBody = "?";
            try
            {
                // The caller's serialized body is preferred, and the RestRequest is serialized
                // only when null is passed.
                jsonBody = jsonRequest != null ? jsonRequest : JsonHelper.Serialize(restResponse.Request);
                URL = restResponse.Request.Resource;
                Method = restResponse.Request.Method.ToString();
            }
            catch (Exception)
            {
            }

            string log = string.Format("URL: {0}\nMethod: {1}\nStatusCode {2} - \nRequest: {3}\nResponse Content {4}", URL, Method, restResponse.StatusCode, jsonBody, restResponse.Content);
            logger.WriteError(null, message, log, method);
            
            var builder = new StringBuilder();
            builder.Append(string.Format("Tokeen : {0}", restResponse.StatusCode));
            builder.Append("<br>");
            
            // An empty body adds a fixed Portuguese "try again later" message. A non-empty body
            // that does not parse as TokeenApiErrorResponse adds nothing beyond the status line.
            if (!String.IsNullOrEmpty(restResponse.Content))
            {
                try
                {
                    TokeenApiErrorResponse objApi = null;
                    objApi = JsonHelper.Deserialize<TokeenApiErrorResponse>(restResponse.Content);

                    if (objApi != null && objApi.erros != null)
                    {
                        objApi.erros.ForEach(err => builder.Append("Erro: " + err.erro + "<br>"));
                    }
                }
                catch
                {

                }
            }
            else
            {
                builder.Append("Serviço temporariamente indisponível. Por favor, tente um pouco mais tarde.");
                builder.Append("<br>");
            }

            // The builder always holds at least the status line, so this branch is always taken
            // and OnError never returns normally.
            if (builder.Length > 0)
            {
                throw new Exception(builder.ToString());
            }
        }

        /// <summary>
        /// Returns null for an empty body or when deserialization throws, which lets callers test
        /// for tolerated codes without their own try/catch.
        /// </summary>
        TokeenApiErrorResponse getTokeenApiErrorResponse(RestResponse restResponse)
        {
            try
            {
                return !String.IsNullOrEmpty(restResponse.Content) ? JsonHelper.Deserialize<TokeenApiErrorResponse>(restResponse.Content) : null;
            }
            catch
            {

            }
            return null;
        }
    }

}
