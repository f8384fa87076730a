/*
 * Manages Asaas payment accounts through the Asaas REST API and keeps the company's Asaas settings
 * in partner configuration. The constructor loads the stored account once into _asaasAccount and
 * picks production or sandbox from the application environment; GetApiClient uses that choice for
 * the base URL and access token. CreateAccount and ListAccount call the API, pass the response
 * through RequestNonError and wrap any failure in a user-facing message. SendEmail reports an
 * account creation by SMTP and returns false instead of throwing.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Asaas;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace RalsaZo.Business.Partners
{
    public class AsaasBusiness
    {
        private static readonly string URL_PRODUCTION = "https://www.asaas.com/";
        private static readonly string URL_HOMOLOGATION = "https://sandbox.asaas.com/";
        private static readonly string API_SANDBOX = "ASAAS_SANDBOX_API_KEY";
        private static readonly string API_KEY = "ASAAS_API_KEY";
        private static readonly string CONTENT_TYPE = "application/json";
        private static readonly string LOG_MESSAGE = "Asaas API";

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        private readonly bool isProduction;

        /// <summary>
        /// Loaded by AccountLoad in the constructor and not refreshed afterwards, so GetAccount
        /// keeps returning the value read at construction even after ConfigSave or CreateAccount
        /// stores a new one.
        /// </summary>
        private AsaasAccount _asaasAccount;

        public AsaasBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            // AccountLoad reads the stored partner configuration, so constructing this class
            // already costs a configuration lookup. It does not depend on isProduction, which is
            // set just after.
            AccountLoad();

            if (RalsaZo.Utils.Application.GetEnvironment() == ApplicationEnvironmentEnum.Production)
            {
                isProduction = true;
            }
            else
            {
                isProduction = false;
            }
        }

        private void AccountLoad()
        {
            var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Asaas);

            _asaasAccount = JsonHelper.Deserialize<AsaasAccount>(companyPartnerConfig.ConfigJson);
        }

        public AsaasAccount GetAccount()
        {
            return _asaasAccount;
        }

        /// <summary>
        /// Stores the account as JSON under PartnersEnum.Asaas and marks it active; success means
        /// only that the save call returned a non-null result.
        /// </summary>
        public bool ConfigSave(AsaasAccount asaasAccount)
        {
            var isOK = partnersBusiness.CompanyPartnerConfigSave(
                PartnersEnum.Asaas,
                JsonHelper.Serialize(asaasAccount, true),
                active: true
            ) != null;

            return isOK;
        }
        public AsaasAccount CreateAccount(AsaasAccount asaasAccount)
        {
            try
            {
                var json = JsonHelper.Serialize(asaasAccount);

                var request = new RestSharp.RestRequest("api/v3/accounts", RestSharp.Method.Post);
                request.AddJsonBody(json, contentType: "application/json");

                var response = GetApiClient().Execute(request);


                // The body is parsed before the status check so RequestNonError can read the API's
                // error list. The account passed in, not the response, is what gets saved, and
                // only once no error was found.
                var asaasAccountResponse = JsonHelper.Deserialize<AsaasAccount>(response.Content);
                RequestNonError(response, asaasAccountResponse);
                ConfigSave(asaasAccount);

                return asaasAccountResponse;
            }
            catch (Exception ex)
            {
                // The message carries HTML line breaks for display and ends with the cause in
                // brackets, for example "...tente novamente.<br>[StatusCode: BadRequest]"; the
                // original exception goes only to the log.
                var message = "O cadastro da sua conta não pode ser realizado." +
                                        "<br> Revise as informações inseridas e tente novamente." +
                                        $"<br>[" + ex.Message + "]";

                logger.WriteError(ex, LOG_MESSAGE, message, System.Reflection.MethodInfo.GetCurrentMethod());
                throw new Exception(message);
            }
        }
        public List<AsaasAccount> ListAccount(int limit = 10, int offset = 0)
        {
            try
            {
                var request = new RestSharp.RestRequest("api/v3/accounts", RestSharp.Method.Get);
                // On a GET, RestSharp sends these as query-string values, so limit 10 and offset
                // 20 ask for the third page of ten accounts.
                request.AddParameter("limit", limit, true);
                request.AddParameter("offset", offset, true);

                var response = GetApiClient().Execute(request);


                var asaasBaseMessage = JsonHelper.Deserialize<AsaasBaseMessage<AsaasAccount>>(response.Content);
                RequestNonError(response, asaasBaseMessage);

                return asaasBaseMessage.Data;
            }
            catch (Exception ex)
            {
                var message = "Ocorreu um erro para listar as contas - [" + ex.Message + "]";
                logger.WriteError(ex, LOG_MESSAGE, message, System.Reflection.MethodInfo.GetCurrentMethod());
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Builds an HTML summary of the account and sends it over SMTP on port 587 with SSL. Any
        /// failure is reported by logging and returning false rather than throwing; isSucess
        /// chooses both the heading and the subject.
        /// </summary>
        public bool SendEmail(AsaasAccount account, bool isSucess)
        {
            try
            {
                StringBuilder email = new StringBuilder();

                email.Append("<h1>" + (isSucess ? "Nova conta Asaas criado com sucesso" : "Ocorreu um erro na criação da conta Asaas") + " </h1>");
                email.Append("<br>");
                email.Append("<b>CNPJ:</b> " + WebUtility.HtmlEncode(account.CPFCNPJ));
                email.Append("<br>");
                email.Append("<b>Nome:</b> " + WebUtility.HtmlEncode(account.Name));
                email.Append("<br>");
                email.Append("<b>Segmento de atuação:</b> " + this.installAttributes.Segment);
                email.Append("<br/>");
                email.Append("<b>E-mail:</b> " + WebUtility.HtmlEncode(account.Email));
                email.Append("<br/>");
                email.Append("<b>Telefone fixo:</b> " + WebUtility.HtmlEncode(account.Phone));
                email.Append("<br/>");
                email.Append("<b>Celular:</b> " + WebUtility.HtmlEncode(account.MobilePhone));

                MailMessage message = new MailMessage();
                message.From = new MailAddress("contas@empresa.example", "Asaas e RalsaZo");
                message.To.Add(new MailAddress("contas@empresa.example", "contas@empresa.example"));
                message.Subject = (isSucess ? "Nova conta Asaas criado com sucesso" : "Ocorreu um erro na criação da conta Asaas") ?? "";
                message.Body = email.ToString();
                message.IsBodyHtml = true;

                // The using block disposes the SmtpClient after Send, closing its connection.
                using (var smtp = new SmtpClient())
                {
                    smtp.Host = "email-smtp.us-west-2.amazonaws.com";
                    smtp.Port = 587;
                    smtp.EnableSsl = true;
                    smtp.Credentials = new NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
                    smtp.Send(message);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro no método SendEmail()", null, System.Reflection.MethodInfo.GetCurrentMethod());
                return false;
            }
        }

        private RestClient GetApiClient()
        {
            // A new client is built per call, with the base URL and the access_token header both
            // chosen by isProduction, so one client never mixes production and sandbox settings.
            var restClient = new RestClient(this.isProduction ? URL_PRODUCTION : URL_HOMOLOGATION);
            restClient.AddDefaultHeader("Content-Type", CONTENT_TYPE);
            restClient.AddDefaultHeader("access_token", this.isProduction ? API_KEY : API_SANDBOX);
            return restClient;
        }

        /// <summary>
        /// Collects every problem into one message and throws if there is any. Any status other
        /// than 200 counts, including other 2xx codes such as 201. API errors are listed one per
        /// entry, joined by &lt;br&gt; with none after the last. For a BadRequest with two errors
        /// the text is "StatusCode: BadRequest&lt;br&gt;Code: a - Description: b&lt;br&gt;Code: c -
        /// Description: d".
        /// </summary>
        private void RequestNonError(RestResponse restResponse, AsaasBaseModel asaasBaseModel)
        {
            var errors = new StringBuilder();

            if (restResponse.StatusCode != HttpStatusCode.OK)
            {
                errors.Append($"StatusCode: {restResponse.StatusCode}");
                errors.Append("<br>");
            }

            if (asaasBaseModel.HasError)
            {
                for (int index = 0; index < asaasBaseModel.Errors.Count; index++)
                {
                    errors.Append("Code: " + asaasBaseModel.Errors[index].Code + " - Description: " +
                                  asaasBaseModel.Errors[index].Description);
                    if (index < asaasBaseModel.Errors.Count - 1)
                    {
                        errors.Append("<br>");
                    }
                }
            }

            if (!string.IsNullOrEmpty(errors.ToString()))
            {
                throw new Exception(errors.ToString());
            }
        }
    }
}
