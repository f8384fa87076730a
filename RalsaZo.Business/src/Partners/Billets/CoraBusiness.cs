/*
 * Wraps the Cora partner API for issuing, checking and cancelling billets, reading the account
 * extract and running the OAuth token flows. The constructor loads the company's stored Cora
 * configuration into _account, which every method then shares: token methods write new tokens into
 * it and persist the whole object through AccountSave, and GetApiClient reads the client token
 * from it to build the Bearer header. Two token pairs are kept apart, one from the
 * client_credentials grant and one from the authorization_code grant, and only the second
 * authorizes the billet and extract calls. Any refresh has to run before GetApiClient, because the
 * header is fixed when the client is built.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners.Cora;
using RalsaZo.Models.Sale;
using RalsaZo.Models.WorkOrder;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using RalsaZo.Library.Models;
using System.Net.Mail;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Models.Partners;

namespace RalsaZo.Business.Partners.Billets
{
    using Configuration = RalsaZo.Library.Configuration;
    public class CoraBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Holds the deserialized per-company config with its URLs and both token pairs. After the
        /// constructor it is never null.
        /// </summary>
        private CoraConfiguration _account;

        //URL API      
        private string _apiUrl = Configuration.GetString("Cora:ApiUrl");
        /// <summary>
        /// Client id and secret are application-wide settings, read when the instance is created.
        /// GetAuthorization combines them into the Basic header sent with every token request.
        /// </summary>
        private string _clientId = Configuration.GetString("Cora:ClientId");
        private string _clientSecret = Configuration.GetString("Cora:ClientSecret");

        public CoraBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);


            // A missing config row or empty JSON skips deserialization and leaves _account null
            // until the fallback below.
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Cora);
            var configJson = config?.ConfigJson ?? string.Empty;
            if (!string.IsNullOrEmpty(configJson))
                _account = JsonHelper.Deserialize<CoraConfiguration>(config.ConfigJson);

            // Also catches JSON that deserializes to null, so later members can dereference
            // _account without checking.
            if (_account == null) _account = new CoraConfiguration();
        }

        public CoraAccessToken AccessToken(bool forced = false)
        {
            // A cached token is returned while it is valid. Passing forced as true skips both this
            // cache and the refresh attempt below, always requesting a new grant.
            if (!forced && !_account.TokenExpired())
                return _account.CoraAccessToken;

            // A failed refresh is swallowed on purpose, so control falls through to a fresh
            // client_credentials grant instead of surfacing the error.
            if (!forced && !_account.RefreshTokenExpired())
            {
                try
                {
                    return RefreshToken();
                }
                catch { }
            }

            // The token endpoint takes form-encoded data with Basic auth, so the default JSON
            // content type and the Bearer header are both left off.
            var client = GetApiClient(skipType: true, skipAuth: true);
            var request = new RestRequest(_account.RequestAuthenticationttUrl, Method.Post);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", $"Basic {GetAuthorization()}");
            request.AddParameter("grant_type", "client_credentials", ParameterType.GetOrPost);

            RestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora: GetToken", logPayload);
                // The raw response body becomes the exception message, after it has been logged.
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<CoraAccessToken>(response.Content);
            logger.WriteMessage("Cora: GetToken", "Token obtido.");

            // Saving right after assignment writes the entire configuration, so the new token is
            // what the next CoraBusiness instance loads.
            _account.CoraAccessToken = result;
            AccountSave(_account);

            return result;
        }

        public CoraAccessToken RefreshToken()
        {
            var client = GetApiClient(skipType: true, skipAuth: true);
            var request = new RestRequest(_account.RequestAuthenticationttUrl, Method.Post);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", $"Basic {GetAuthorization()}");
            request.AddParameter("grant_type", "refresh_token", ParameterType.GetOrPost);
            // Reads the refresh token from the stored client_credentials token. AccessToken only
            // calls this after RefreshTokenExpired reports it still usable.
            request.AddParameter("refresh_token", _account.CoraAccessToken.refresh_token, ParameterType.GetOrPost);

            RestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora: GetRefreshToken", logPayload);
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<CoraAccessToken>(response.Content);
            logger.WriteMessage("Cora: GetRefreshToken", "Token renovado.");

            _account.CoraAccessToken = result;
            AccountSave(_account);

            return result;
        }

        /// <summary>
        /// Follows the same order as AccessToken (cache, then refresh, then full grant), but for
        /// the authorization_code token that GetApiClient sends as Bearer. code and redirectUri are
        /// only used when a new grant is needed.
        /// </summary>
        public CoraAccessToken ClientToken(string code, string redirectUri, bool forced = false)
        {
            if (!forced && !_account.TokenClientExpired())
                return _account.CoraClientAccessToken;

            if (!forced && !_account.RefreshTokenClientExpired())
            {
                try
                {
                    return ClientRefreshToken();
                }
                catch { }
            }


            var client = GetApiClient(skipType: true, skipAuth: true);
            var request = new RestRequest(_account.RequestAuthenticationttUrl, Method.Post);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", $"Basic {GetAuthorization()}");
            request.AddParameter("grant_type", "authorization_code", ParameterType.GetOrPost);
            request.AddParameter("code", code, ParameterType.GetOrPost);
            request.AddParameter("redirect_uri", redirectUri, ParameterType.GetOrPost);

            RestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora: GetToken", logPayload);
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<CoraAccessToken>(response.Content);
            logger.WriteMessage("Cora: GetToken", "Token obtido.");

            // Stored in CoraClientAccessToken, separate from CoraAccessToken, so the two token
            // pairs never overwrite each other.
            _account.CoraClientAccessToken = result;
            AccountSave(_account);

            return result;
        }

        public CoraAccessToken ClientRefreshToken()
        {
            var client = GetApiClient(skipType: true, skipAuth: true);
            var request = new RestRequest(_account.RequestAuthenticationttUrl, Method.Post);

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", $"Basic {GetAuthorization()}");
            request.AddParameter("grant_type", "refresh_token", ParameterType.GetOrPost);
            // Uses the client token's refresh_token. SendBilletCora calls this without first
            // checking RefreshTokenClientExpired only after it has checked it itself.
            request.AddParameter("refresh_token", _account.CoraClientAccessToken.refresh_token, ParameterType.GetOrPost);

            RestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora: GetRefreshToken", logPayload);
                throw new Exception(response.Content);
            }


            var result = JsonHelper.Deserialize<CoraAccessToken>(response.Content);
            logger.WriteMessage("Cora: GetRefreshToken", "Token renovado.");

            _account.CoraClientAccessToken = result;
            AccountSave(_account);

            return result;
        }

        public bool CoraCallbackAuthorization(string code, string redirectUri)
        {
            // forced is false, so a still-valid stored client token is reused and the code is not
            // exchanged again.
            var token = ClientToken(code, redirectUri, false);
            // The partner payment type is created only after ClientToken returns; an exception
            // from the token call skips it.
            new BilletBusiness(installAttributes, logger).CreatePartnerPaymentType(PartnersEnum.Cora);
            return !token.IsTokenExpired;
        }

        /// <summary>
        /// Serializes the whole object, tokens included, into the company's Cora partner config,
        /// replacing the stored JSON.
        /// </summary>
        public CoraConfiguration AccountSave(CoraConfiguration clientConfiguration)
        {
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Cora, JsonHelper.Serialize(clientConfiguration));
            return clientConfiguration;
        }

        /// <summary>
        /// Returns the shared instance rather than a copy made here, so a caller's changes are seen
        /// by this object and written by the next AccountSave.
        /// </summary>
        public CoraConfiguration AccountGet()
        {
            return _account;
        }

        public BilletCora CheckBilletCora(BilletCora billetCora, CoraAccessToken accessToken)
        {
            var client = GetApiClient();
            // The billet id is appended to RequestBilletUrl as a path segment. A non-success
            // response is logged and thrown.
            var request = new RestRequest($"{_account.RequestBilletUrl}/{billetCora.id}", Method.Get);
            RestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora: CheckBilletCora", logPayload);
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<BilletCora>(response.Content);
            logger.WriteMessage("Cora: CheckBilletCora", JsonHelper.Serialize(response.Content));
            return result;
        }

        public CoraBilletResponse SendBilletCora(Billet billet)
        {
            // Without a stored client access token the authorization_code flow has not completed,
            // so creation is refused before any request.
            if (_account == null ||
                _account.CoraClientAccessToken == null ||
                string.IsNullOrEmpty(_account.CoraClientAccessToken.access_token))
            {
                throw new Exception("Necessario autorizar o acesso na UPStore para criação do boleto!");
            }
            else
            {
                if (_account.TokenClientExpired())
                {
                    if (_account.RefreshTokenClientExpired())
                    {
                        throw new Exception("Necessario autorizar o acesso na UPStore para criação do boleto!");
                    }
                    else
                    {
                        // Refresh runs before GetApiClient because the Bearer header is copied
                        // from _account when the client is built. Building the client first would
                        // send the expired token.
                        ClientRefreshToken();
                    }
                }
            }

            var client = GetApiClient();
            var sendCoraBillet = CreateBillet(billet);
            var request = new RestRequest(_account.RequestBilletUrl, Method.Post);
            // The key is derived from the billet, not random, so resending the same billet
            // produces the same Idempotency-Key header.
            request.AddHeader("Idempotency-Key", GeneratorGuid(billet));
            var payload = JsonHelper.Serialize(sendCoraBillet);
            request.AddJsonBody(payload);

            logger.WriteMessage("Cora - Billet - REQUEST", payload);
            RestResponse response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora - Billet - ERROR RESPONSE", logPayload);
                throw new Exception(response.Content);
            }


            var result = JsonHelper.Deserialize<CoraBilletResponse>(response.Content);
            logger.WriteMessage("Cora - Billet - RESPONSE", JsonHelper.Serialize(response.Content));

            return result;
        }

        private SendCoraBillet CreateBillet(Billet billet)
        {
            var sendCoraBillet = new SendCoraBillet();
            var service = new Models.Partners.Cora.Service();
            service.name = billet.Name;
            service.description = billet.Description;
            // Amount is sent in cents. 19.99 gives 1999. decimal.Round uses banker's rounding, so
            // 12.345 becomes 12.34 and then 1234.
            service.amount = Convert.ToInt32((decimal.Round(billet.Value, 2)) * 100);
            sendCoraBillet.services.Add(service);
            // The installment id becomes the billet's code, linking the remote charge to the sale
            // installment.
            sendCoraBillet.code = billet.SaleOrderInstallmentID.ToString();

            sendCoraBillet.customer.name = billet.Name;
            sendCoraBillet.customer.email = billet.Email;
            sendCoraBillet.customer.document.identity = Application.OnlyNumbers(billet.Document);
            // Counts digits only: "123.456.789-09" has 11 digits and gives CPF, while
            // "12.345.678/0001-90" has 14 and gives CNPJ. A blank document also gives CPF.
            sendCoraBillet.customer.document.type = !string.IsNullOrWhiteSpace(billet.Document) && Regex.Replace(billet.Document, @"[^\d]", "").Length >= 14 ? "CNPJ" : "CPF";

            // Checked after the type is chosen but before the address is filled, so a document
            // with no digits stops the billet here.
            if (string.IsNullOrEmpty(sendCoraBillet.customer.document.identity)) throw new Exception("O CPF/CNPJ é obrigatório.");

            sendCoraBillet.customer.address.street = billet.Street;
            sendCoraBillet.customer.address.number = billet.Number;
            sendCoraBillet.customer.address.district = billet.District;
            sendCoraBillet.customer.address.city = billet.City;
            sendCoraBillet.customer.address.state = billet.State;
            sendCoraBillet.customer.address.complement = billet.Complement;
            sendCoraBillet.customer.address.zip_code = billet.Zipcode;
            // Only the date part of ExpireDate is sent, in the yyyy-MM-dd form, e.g. 2024-03-05.
            sendCoraBillet.payment_terms.due_date = billet.ExpireDate.ToString("yyyy-MM-dd");
            // Replaces any existing list, so every billet offers exactly bank slip and PIX.
            sendCoraBillet.payment_forms = new List<string>();
            sendCoraBillet.payment_forms.Add("BANK_SLIP");
            sendCoraBillet.payment_forms.Add("PIX");

            return sendCoraBillet;
        }

        public bool CancelBillet(SaleOrder order)
        {
            try
            {
                // The remote id is read from the first installment's billet only.
                var billetId = order.Installments[0].Billet.PartnerBilletID;
                var client = GetApiClient();
                var request = new RestRequest($"{_account.RequestBilletUrl}/{billetId}", Method.Delete);
                RestResponse response = client.Execute(request);

                if (!response.IsSuccessful)
                {
                    var logPayload = JsonHelper.Serialize(response.Content);
                    logger.WriteError(null, "Cora: CancelBillet", logPayload);
                }

                var result = JsonHelper.Deserialize<CoraCancelBillet>(response.Content);
                logger.WriteMessage("Cora: CancelBillet", JsonHelper.Serialize(response.Content));

                if (response.Content == null)
                {
                    return true;
                }
                else if (result.code == "REC-0006")
                {
                    throw new InvalidOperationException("O boleto já foi pago.");
                }

                return true;
            }
            catch (Exception)
            {
                return true;
            }

        }

        /// <summary>
        /// Same steps as the SaleOrder overload, taking the billet id from the work order's first
        /// installment.
        /// </summary>
        public bool CancelBillet(RalsaZo.Models.WorkOrder.WorkOrder workOrder)
        {
            try
            {
                var billetId = workOrder.Installments[0].Billet.PartnerBilletID;
                var client = GetApiClient();
                var request = new RestRequest($"{_account.RequestBilletUrl}/{billetId}", Method.Delete);
                RestResponse response = client.Execute(request);

                if (!response.IsSuccessful)
                {
                    var logPayload = JsonHelper.Serialize(response.Content);
                    logger.WriteError(null, "Cora: CancelBillet", logPayload);
                }

                var result = JsonHelper.Deserialize<CoraCancelBillet>(response.Content);
                logger.WriteMessage("Cora: CancelBillet", JsonHelper.Serialize(response.Content));

                if (response.Content == null)
                {
                    return true;
                }
                else if (result.code == "REC-0006")
                {
                    throw new InvalidOperationException("O boleto já foi pago.");
                }

                return true;
            }
            catch (Exception)
            {
                return true;
            }

        }

        public CoraExtract GetExtractCora()
        {
            var client = GetApiClient();
            var request = new RestRequest(_account.RequestExtracttUrl, Method.Get);
            // Only page 1 with 10 entries is requested. Later pages are not fetched.
            request.AddParameter("page", 1);
            request.AddParameter("perPage", 10);

            RestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                var logPayload = JsonHelper.Serialize(response.Content);
                logger.WriteError(null, "Cora: ExtractCora", logPayload);
                throw new Exception(response.Content);
            }

            var result = JsonHelper.Deserialize<CoraExtract>(response.Content);
            logger.WriteMessage("Cora: ExtractCora", JsonHelper.Serialize(response.Content));
            return result;
        }

        public void SendRegisterEmail(Register register)
        {
            // A null form is rejected before any template or mail work.
            if (register == null)
            {
                throw new ArgumentNullException("register", "O formulário está vazio!");
            }

            try
            {
                // The template is chosen per SourceId. Its [Name], [Email], [Phone] and [CNPJ]
                // placeholders are filled from the form below.
                var template = Application.GetEmailTemplate("Partners\\Lalamove.html", this.installAttributes.SourceId);

                var emailBody = template
                    .Replace("[Name]", register.Name)
                    .Replace("[Email]", register.Email)
                    .Replace("[Phone]", register.Phone)
                    .Replace("[CNPJ]", register.CNPJ);

                var emailConfig = EmailConfig.CreateFromAppSettings();
                // The sender address depends on the install's domain and source.
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(this.installAttributes.Domain, this.installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress("register@billing-partner.example"));

                var emailAttachments = new List<Attachment>();

                // The subject is prefixed with the application name for this SourceId.
                var emailSubject = $"[{Application.GetApplicationName(this.installAttributes.SourceId)}] Contato RalsaZo - Cora";

                // The form goes out by e-mail only: the Cora config key holds the account that
                // AccountSave writes, with its URLs and tokens.
                Application.SendEmail(logger, emailConfig, emailSubject, emailBody, true, emailAttachments);
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, $"Cora -- Erro no método SendRegisterEmail()");
                throw new ArgumentNullException("register", ex.Message);
            }
        }

        /// <summary>
        /// Builds the HTTP Basic credential: id "abc" and secret "xyz" become "abc:xyz", which
        /// encodes to "YWJjOnh5eg==".
        /// </summary>
        private string GetAuthorization()
        {
            return Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes($"{_clientId}:{_clientSecret}"));
        }

        private string GeneratorGuid(Billet billet)
        {
            // Eight zero bytes fill the last part of the GUID, so only the first three fields
            // vary.
            var bytes = new byte[8];
            // For ClientId 5, BilletID 12 and PartnerID 3 the result is
            // "00000005-000c-0003-0000-000000000000". The short casts keep only the low 16 bits,
            // so a BilletID of 70000 is written as 4464.
            Guid guid = new Guid(installAttributes.ClientId, (short)billet.BilletID, (short)billet.PartnerID, bytes);
            return guid.ToString();
        }

        public string GetUrl()
        {
            return _apiUrl;
        }

        public string GetClientId()
        {
            return _clientId;
        }

        /// <summary>
        /// Request resources are relative to _apiUrl. skipType and skipAuth let the token calls use
        /// form encoding and Basic auth instead of the JSON and Bearer defaults.
        /// </summary>
        private RestClient GetApiClient(bool skipType = false, bool skipAuth = false)
        {
            RestClient client = new RestClient(_apiUrl);
            if (!skipType)
                client.AddDefaultHeader("Content-Type", "application/json");

            // The Bearer value is taken from the client token as it is stored at this moment. With
            // no stored client token, no Authorization header is added.
            if (!skipAuth && _account.CoraClientAccessToken != null)
                client.AddDefaultHeader("Authorization", $"Bearer {_account.CoraClientAccessToken.access_token}");

            return client;
        }
    }
}
