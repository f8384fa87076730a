namespace RalsaZo.Business.Partners
{
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Library;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Partners.ExatoDigital;
    using RestSharp;
    using System;
    using System.Net.Http;
    using System.Text;

    /// <summary>
    /// Classe de comunicação com a API da Exato Digital
    /// - Para maiores informações da API consulte: https://api-portal.exatodigital.com.br/apis
    /// </summary>
    public class ExatoDigitalBusiness
    {
        /// <summary>
        /// Instalação do tenant
        /// </summary>
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;

        /// <summary>
        /// Classe de log de execução
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// URL da API do parceiro
        /// </summary>
        private readonly string apiUrl;

        /// <summary>
        /// Senha ou Secret para autenticar na API do parceiro com Basic Auth
        /// </summary>
        private readonly string apiKeySecret;

        /// <summary>
        /// Usuário ou Id do usuário para autenticar na API do parceiro com Basic Auth
        /// </summary>
        private readonly string apiKeyId;

        /// <summary>
        /// URL do relatório da Exato
        /// </summary>
        private readonly string reportUrl;

        /// <summary>
        /// Construtor da API
        /// </summary>
        public ExatoDigitalBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.apiUrl = Configuration.GetString("ExatoDigital:ApiUrl");
            this.apiKeySecret = Configuration.GetString("ExatoDigital:ApiKeySecret");
            this.apiKeyId = Configuration.GetString("ExatoDigital:ApiKeyId");
            this.reportUrl = Configuration.GetString("ExatoDigital:ReportUrl");
        }

        /// <summary>
        /// Consulta o flah check da empresa na API da Exato Digital
        /// </summary>
        /// <returns></returns>
        public FlashCheckResponse FlashCheck(string cnpj = null)
        {
            try
            {
                // With no CNPJ given, the company's own CNPJ is read from configuration without
                // cache.
                if (string.IsNullOrWhiteSpace(cnpj))
                {
                    RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration companyConfig = new RalsaZo.Business.Configuration.CompanyConfigurationBusiness(this.installAttributes, logger).Get(forceClearCache: true);
                    cnpj = companyConfig.Cnpj;
                }

                // Only digits are kept, so a formatted value like 12.345.678/0001-90 becomes
                // 12345678000190 before it is validated and sent.
                cnpj = Text.GetNumericCharacters(cnpj);

                // An invalid CNPJ returns null without calling the API, the same result as a
                // failed call or an exception, so callers cannot tell these cases apart.
                if (!Validation.IsCnpj(cnpj))
                    return null;

                var restClientOptions = new RestClientOptions(this.apiUrl)
                {
                    MaxTimeout = -1,
                };

                var client = new RestClient(restClientOptions);

                var request = new RestRequest(string.Format("/flashcheck/br/bgc?ex_flash_document={0}&ex_flash_document_type=CNPJ&ex_flash_referer=ralsazo&ex_flash_identity_key_secret={1}", cnpj, this.apiKeySecret), Method.Get);

                request.AddHeader("Accept", "application/json");

                var response = client.Execute<FlashCheckResponse>(request);

                // Any response that did not succeed, including a null one, gives null.
                if (response?.IsSuccessful != true)
                    return null;

                FlashCheckResponse objResult = response.Data;
                // The API can return success with an error text in the message, so a message
                // containing "erro" in any case is flagged as an error.
                if (objResult.result.message.ToLower().Contains("erro"))
                {
                    objResult.result.error = true;
                }

                // The report link carries the Base64 of the digit-only CNPJ in UTF-8, followed by
                // the API key id.
                objResult.ReportUrl = $"{reportUrl}/{Convert.ToBase64String(Encoding.UTF8.GetBytes(cnpj))}/{apiKeyId}";
                return objResult;
            }
            catch (Exception exception)
            {
                // Every exception is logged and turned into null, so the check never throws to the
                // caller.
                logger.WriteError(exception, "ExatoDigitalBusiness.FlashCheck");

                return null;
            }
        }
    }
}
