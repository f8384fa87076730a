/*
 * Manages an install's e-commerce payment providers and the side effects of configuring them. Save
 * first pushes PicPay and Mercado Pago credentials into partner configuration through
 * BuildPartnersConfig, which can write partner results back onto the items, and only then saves
 * the list. AuthorizePagSeguro posts an XML authorization request to PagSeguro and returns the
 * code from its reply, logging the failure details and throwing a generic message. The three
 * Getnet methods fill HTML templates from the install's stored agreement information and send them
 * to a fixed registration mailbox chosen by SourceId.
 */
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PicPay;
using RalsaZo.Utils;
using RalsaZo.Business.Partners;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Xml;

namespace RalsaZo.Business.Ecommerce
{
    public class EcommercePaymentProviderBusiness
    {
        #region Constructors

        public EcommercePaymentProviderBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods

        public List<EcommercePaymentProvider> List()
        {
            return new EcommercePaymentProviderDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Order matters: for Mercado Pago, BuildPartnersConfig sets PaymentTypeID and UserID on
        /// the items before they are saved. A partner save that throws stops the whole save.
        /// </summary>
        public void Save(List<EcommercePaymentProvider> providers)
        {
            #region Validações

            BuildPartnersConfig(providers);

            #endregion

            new EcommercePaymentProviderDataAccess(installAttributes, logger).Save(providers.ToArray());
        }

        /// <summary>
        /// Estamos isolando de propósito essa rotina que chama diretamente a API do Pagseguro
        /// pra ver se conseguimos uma implementação mais rápida e temos mais chances de sucesso
        /// do que usando o pacote Nuget que o Pagseguro indica como o correto na documentação
        /// </summary>
        /// <returns>Retorna o identificador conseguido do Pagseguro</returns>
        public string AuthorizePagSeguro()
        {
            try
            {
                var environment = Application.GetEnvironment();
                // Development uses index-dev.html for the redirect page; every other environment
                // uses index.html.
                var devSuffix = environment == ApplicationEnvironmentEnum.Development ? "-dev" : string.Empty;
                var redirectUrl = Application.GetInstallUrl(installAttributes.Domain, environment, installAttributes.SourceId) + $"/index{devSuffix}.html#/configuration/ecommerce/payment";
                /* Nessa URL informamos para o PagSeguro qual o domínio da API do RalsaZo que é ele vai chamar
                 * depois que o usuário conceder a autorização */
                var notificationUrl = Application.GetApiUrl(environment, installAttributes.SourceId, installAttributes.ClientId);

                /* Obtendo o site que usamos no 3ºpart */
                var partnerDomain = Application.GetInstallUrl("3thpart", environment, installAttributes.SourceId);
                // ClientId fills the reference element, and the notification URL is the API base
                // plus /ecommerce/PagSeguroNotification.
                var pXml = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" +
                                         "<authorizationRequest>" +
                                         "<reference>{3}</reference>" +
                                         "<permissions>" +
                                         "<code>CREATE_CHECKOUTS</code>" +
                                         "<code>SEARCH_TRANSACTIONS</code>" +
                                         "<code>RECEIVE_TRANSACTION_NOTIFICATIONS</code>" +
                                         "<code>DIRECT_PAYMENT</code>" +
                                         "</permissions>" +
                                         "<redirectURL>{0}</redirectURL>" +
                                         "<notificationURL>{1}/ecommerce/PagSeguroNotification</notificationURL>" +
                                         "</authorizationRequest>", redirectUrl, notificationUrl, partnerDomain, installAttributes.ClientId);
                var req = System.Text.Encoding.UTF8.GetBytes(pXml);
                var queryString = new StringBuilder();
                // appId and appKey come from configuration and travel in the query string, not in
                // the XML body.
                queryString.AppendFormat("appId={0}&", RalsaZo.Library.Configuration.GetString("PAGSEGURO_APPID"));
                queryString.AppendFormat("appKey={0}", RalsaZo.Library.Configuration.GetString("PAGSEGURO_APPKEY"));

                #region PagSeguro - Post

                var http = WebRequest.Create(RalsaZo.Library.Configuration.GetString("PAGSEGURO_SERVICE_URL") + "/request?" + queryString);
                http.Method = "POST";
                http.ContentType = "application/xml; charset=utf-8";
                // Length is the UTF-8 byte count, not the string length, so multibyte characters
                // in the URLs are counted correctly.
                http.ContentLength = req.Length;
                using (var reqStream = http.GetRequestStream())
                    reqStream.Write(req, 0, req.Length);

                #endregion

                #region PagSeguro - Resposta

                // GetResponse throws WebException for non-success HTTP statuses, which the first
                // catch below handles.
                using (var reader = http.GetResponse().GetResponseStream())
                {
                    if (reader == null)
                        throw new InvalidOperationException("Response stream do retorno PagSeguro está nulo");

                    // The reply is decoded with code page 1252, not UTF-8.
                    using (var readet = new StreamReader(reader, Encoding.GetEncoding(1252)))
                    {
                        var webResp = readet.ReadToEnd();
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external DTDs or entities referenced by the reply are
                        // not fetched.
                        doc.XmlResolver = null;
                        doc.LoadXml(webResp.ToString());

                        XmlNodeList itemNodes = doc.SelectNodes(@"/authorizationRequest");

                        // With no authorizationRequest root, each /errors/error pair is appended
                        // with no separator, e.g. 'código: 1 Erro: A' then 'código: 2 Erro: B' run
                        // together; no error nodes give an empty message. The general catch below
                        // replaces this exception, so its text reaches only the log.
                        if (itemNodes.Count == 0)
                        {
                            itemNodes = doc.SelectNodes(@"/errors/error");
                            var errorList = new StringBuilder();

                            foreach (XmlNode errorNode in itemNodes)
                            {
                                var code = errorNode["code"].InnerText;
                                var message = errorNode["message"].InnerText;
                                errorList.AppendFormat("código: {0} Erro: {1}", code, message);
                            }
                            throw new Exception(errorList.ToString());
                        }

                        // The code element of the first authorizationRequest is the identifier
                        // returned to the caller.
                        return itemNodes.Item(0)["code"].InnerText;
                    }
                }
                #endregion
            }
            #region Tratamento Erros
            catch (WebException ex)
            {
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                // A WebException without an HTTP response, such as a connection failure or
                // timeout, is logged and replaced by the generic message.
                if (errorResponse == null)
                {
                    logger.WriteError(ex, "Erro na autorização do PagSeguro", null, MethodBase.GetCurrentMethod());
                    throw new Exception("Ocorreu um erro na solicitação de autorização do PagSeguro");
                }
                // For HTTP errors the status code and full response body are logged together, e.g.
                // '400 - <body>', and the caller gets only the generic message. Exceptions thrown
                // inside this catch are not caught by the sibling catch below.
                var httpStatusCode = (int)errorResponse.StatusCode;

                #region PagSeguro - Erro

                using (var reader = errorResponse.GetResponseStream())
                {
                    if (reader == null)
                        throw new InvalidOperationException($"Ocorreu um erro na autorização do PagSeguro: {httpStatusCode} - {ex.Message}");

                    using (var readet = new StreamReader(reader, Encoding.GetEncoding(1252)))
                    {
                        var webResp = readet.ReadToEnd();
                        logger.WriteError(ex, $"{httpStatusCode} - {webResp}", null, MethodBase.GetCurrentMethod());
                        throw new Exception("Ocorreu um erro na solicitação de autorização do PagSeguro");
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any other exception, including the error-list exception and XML parse failures,
                // is logged and replaced by the generic message, without the original attached as
                // inner exception.
                logger.WriteError(ex, "Erro na autorização do PagSeguro", null, MethodBase.GetCurrentMethod());
                throw new Exception("Ocorreu um erro na solicitação de autorização do PagSeguro");
            }
            #endregion
        }

        /// <summary>
        /// Any failure, including a missing agreement record, is logged and rethrown as
        /// InvalidOperationException wrapping the original. The two sibling Getnet methods follow
        /// the same steps without this catch, so their exceptions propagate unwrapped.
        /// </summary>
        public void GetnetSendFormByEmail(EcommercePaymentGetNetForm getNetFormData)
        {
            try
            {
                EcommerceConfigurationDataAccess ecommerceConfigurationDataAccess = new EcommerceConfigurationDataAccess(installAttributes, logger);

                EcommerceAgreementEmailInformation agreementInformation = ecommerceConfigurationDataAccess.GetEcommerceAgreementEmailInformation();
                if (agreementInformation == null)
                {
                    throw new InvalidOperationException("EcommerceAgreementEmailInformationGet returned a empty list");
                }

                string emailBodyText = Application.GetEmailTemplate("Payment\\GetnetRegister.html", installAttributes.SourceId);

                // For white-label installs, both branding blocks get display:none; prepended to
                // their inline style. This matches only when the template text is exactly
                // class="by-free" style=" or class="by" style=".
                if (installAttributes.IsWhiteLabel)
                {
                    emailBodyText = emailBodyText.Replace(@"class=""by-free"" style=""", @"class=""by-free"" style=""display:none;");
                    emailBodyText = emailBodyText.Replace(@"class=""by"" style=""", @"class=""by"" style=""display:none;");
                }

                emailBodyText = emailBodyText.Replace("[CNPJ]", getNetFormData.CNPJ);
                emailBodyText = emailBodyText.Replace("[AlternativeName]", getNetFormData.AlternativeName);
                emailBodyText = emailBodyText.Replace("[OfficialName]", getNetFormData.OfficialName);
                emailBodyText = emailBodyText.Replace("[SegmentName]", getNetFormData.SegmentName);
                // N2 uses the current culture, e.g. 1234567.8 becomes 'R$ 1,234,567.80' under
                // en-US or 'R$ 1.234.567,80' under pt-BR.
                emailBodyText = emailBodyText.Replace("[AnnualBilling]", $"R$ {getNetFormData.AnnualBilling:N2}"); ;
                emailBodyText = emailBodyText.Replace("[Email]", getNetFormData.Email);
                emailBodyText = emailBodyText.Replace("[Phone]", getNetFormData.Phone);
                emailBodyText = emailBodyText.Replace("[Cellphone]", getNetFormData.Cellphone);
                emailBodyText = emailBodyText.Replace("[CommerceUrl]", Application.GetEcommerceUrl(agreementInformation.InstallDomain, ApplicationEnvironmentEnum.OmniProd, installAttributes.SourceId));
                emailBodyText = emailBodyText.Replace("[CommerceCustomDomainUrl]", !string.IsNullOrWhiteSpace(agreementInformation.EcommerceCustomDomain) ? "http://" + agreementInformation.EcommerceCustomDomain : "");

                var emailConfig = EmailConfig.CreateFromAppSettings();

                // SourceId 57 selects a different mailbox. From and To are both overwritten after
                // CreateFromAppSettings, so the configured sender is not used.
                var getNetRegistereEmail = "cadastro-getnet@vendor.example";
                if (installAttributes.SourceId == 57)
                {
                    getNetRegistereEmail = "cadastro-getnet-parceiro@vendor.example";
                }

                emailConfig.From = getNetRegistereEmail;
                emailConfig.To = getNetRegistereEmail;

                var subject = $"[{Application.GetApplicationName(installAttributes.SourceId)}][Getnet] Criação de conta Getnet";
                Application.SendEmail(logger, emailConfig, subject, emailBodyText, true);
            }
            catch (Exception ex)
            {
                var msgEx = "Erro ao enviar e-mail para GetNet: " + ex.Message;
                logger.WriteError(ex, "Erro no método GetNetSendFormByEmail()", msgEx, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(msgEx, ex);
            }
        }

        /// <summary>
        /// Filled only from stored agreement information, using the install's own email and CNPJ;
        /// no caller input is involved, and a null record throws unlogged.
        /// </summary>
        public void GetnetSendEmailAcceptAgreement()
        {
            EcommerceConfigurationDataAccess ecommerceConfigurationDataAccess = new EcommerceConfigurationDataAccess(installAttributes, logger);

            EcommerceAgreementEmailInformation agreementInformation = ecommerceConfigurationDataAccess.GetEcommerceAgreementEmailInformation();
            if (agreementInformation == null)
            {
                throw new InvalidOperationException("EcommerceAgreementEmailInformationGet returned a empty list");
            }

            string emailBodyText = Application.GetEmailTemplate("Payment\\GetnetAcceptAgreement.html", installAttributes.SourceId);

            if (installAttributes.IsWhiteLabel)
            {
                emailBodyText = emailBodyText.Replace(@"class=""by-free"" style=""", @"class=""by-free"" style=""display:none;");
                emailBodyText = emailBodyText.Replace(@"class=""by"" style=""", @"class=""by"" style=""display:none;");
            }

            emailBodyText = emailBodyText.Replace("[InstallID]", agreementInformation.InstallID.ToString());
            emailBodyText = emailBodyText.Replace("[CompanyName]", agreementInformation.CompanyName);
            emailBodyText = emailBodyText.Replace("[Email]", agreementInformation.InstallEmail);
            emailBodyText = emailBodyText.Replace("[CompanyCnpj]", agreementInformation.Cnpj);
            emailBodyText = emailBodyText.Replace("[CommerceUrl]", Application.GetEcommerceUrl(agreementInformation.InstallDomain, ApplicationEnvironmentEnum.OmniProd, installAttributes.SourceId));
            emailBodyText = emailBodyText.Replace("[CommerceCustomDomainUrl]", !string.IsNullOrWhiteSpace(agreementInformation.EcommerceCustomDomain) ? "http://" + agreementInformation.EcommerceCustomDomain : "");

            var emailConfig = EmailConfig.CreateFromAppSettings();

            var getNetRegistereEmail = "cadastro-getnet@vendor.example";
            if (installAttributes.SourceId == 57)
            {
                getNetRegistereEmail = "cadastro-getnet-parceiro@vendor.example";
            }

            emailConfig.From = getNetRegistereEmail;
            emailConfig.To = getNetRegistereEmail;

            // Same subject as GetnetSendEmailHasAccount, different from the form email.
            var subject = $"[{Application.GetApplicationName(installAttributes.SourceId)}][Getnet] Cadastro loja virtual";
            Application.SendEmail(logger, emailConfig, subject, emailBodyText, true);
        }

        /// <summary>
        /// Mirrors GetnetSendEmailAcceptAgreement but uses the GetnetHasAccount template. It adds
        /// the caller-supplied account email, leaves out the install email, and for SourceId 57
        /// picks its own mailbox.
        /// </summary>
        public void GetnetSendEmailHasAccount(string getnetAccountEmail)
        {
            EcommerceConfigurationDataAccess ecommerceConfigurationDataAccess = new EcommerceConfigurationDataAccess(installAttributes, logger);

            EcommerceAgreementEmailInformation agreementInformation = ecommerceConfigurationDataAccess.GetEcommerceAgreementEmailInformation();
            if (agreementInformation == null)
            {
                throw new InvalidOperationException("EcommerceAgreementEmailInformationGet returned a empty list");
            }

            string emailBodyText = Application.GetEmailTemplate("Payment\\GetnetHasAccount.html", installAttributes.SourceId);

            if (installAttributes.IsWhiteLabel)
            {
                emailBodyText = emailBodyText.Replace(@"class=""by-free"" style=""", @"class=""by-free"" style=""display:none;");
                emailBodyText = emailBodyText.Replace(@"class=""by"" style=""", @"class=""by"" style=""display:none;");
            }

            emailBodyText = emailBodyText.Replace("[InstallID]", agreementInformation.InstallID.ToString());
            emailBodyText = emailBodyText.Replace("[CompanyName]", agreementInformation.CompanyName);
            emailBodyText = emailBodyText.Replace("[CompanyCnpj]", agreementInformation.Cnpj);
            emailBodyText = emailBodyText.Replace("[CommerceUrl]", Application.GetEcommerceUrl(agreementInformation.InstallDomain, ApplicationEnvironmentEnum.OmniProd, installAttributes.SourceId));
            emailBodyText = emailBodyText.Replace("[CommerceCustomDomainUrl]", !string.IsNullOrWhiteSpace(agreementInformation.EcommerceCustomDomain) ? "http://" + agreementInformation.EcommerceCustomDomain : "");
            emailBodyText = emailBodyText.Replace("[GetnetAccountEmail]", getnetAccountEmail);

            var emailConfig = EmailConfig.CreateFromAppSettings();

            var getNetRegistereEmail = "cadastro-getnet@vendor.example";
            if (installAttributes.SourceId == 57)
            {
                getNetRegistereEmail = "cadastro-getnet-parceiro-com-conta@vendor.example";
            }

            emailConfig.From = getNetRegistereEmail;
            emailConfig.To = getNetRegistereEmail;

            var subject = $"[{Application.GetApplicationName(installAttributes.SourceId)}][Getnet] Cadastro loja virtual";
            Application.SendEmail(logger, emailConfig, subject, emailBodyText, true);
        }

        /// <summary>
        /// Null entries are skipped. Provider IDs that are neither PicPay nor MercadoPago,
        /// including values with no enum member, fall to default and are left untouched.
        /// </summary>
        private void BuildPartnersConfig(List<EcommercePaymentProvider> providers)
        {
            var partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            foreach (var item in providers)
            {
                if (item == null)
                {
                    continue;
                }

                switch ((EcommercePaymentProviderEnum)item.PaymentProviderID)
                {
                    case EcommercePaymentProviderEnum.PicPay:

                        // PicPay: Token becomes the PicPay token and InquireKey the seller token.
                        // The serialized account is saved as the PicPay partner config flagged for
                        // e-commerce, and nothing is written back to the item.
                        var ecommercePicPay = new PicPayAccount();
                        ecommercePicPay.PicpayToken = item.Token;
                        ecommercePicPay.SellerToken = item.InquireKey;
                        ecommercePicPay.IsEcommerce = true;
                        partnersDataAccess.CompanyPartnerConfigSave(Models.Partners.PartnersEnum.PicPay, ecommercePicPay.Serialize(), null, true);
                        break;
                    case EcommercePaymentProviderEnum.MercadoPago:

                        // Mercado Pago: IsActive drives both the account and payment-link flags.
                        // PaymentTypeID from the saved config is copied onto the item. The user ID
                        // is copied only when it parses as int, e.g. '123456' sets UserID to
                        // 123456, while non-numeric or overflowing text leaves UserID as it was.
                        var account = new MercadoPagoAccount();
                        account.AccessToken = item.Token;
                        account.IsActive = item.IsActive;
                        account.IsPaymentLinkActive = item.IsActive;
                        var partnerConfig = new MercadoPagoBusiness(installAttributes, logger).SaveAccount(account);
                        item.PaymentTypeID = partnerConfig.PaymentTypeID;
                        if (int.TryParse(partnerConfig.MercadoPagoUserID, out var userIdInt))
                        {
                            item.UserID = userIdInt;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Passed to every data-access and partner object created here; logger is also used
        /// directly in the catch blocks.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion
    }
}
