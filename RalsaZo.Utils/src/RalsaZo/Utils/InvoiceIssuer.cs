/*
 * Each public method names one service operation and builds its body, usually an anonymous object,
 * then hands both to Post. Post picks the base URL, adds the credential headers held from the
 * constructor, sends the body as JSON and deserializes the reply into the method's response type.
 * The fields are set once and never changed, and each call builds its own RestClient, so calls
 * share nothing beyond those fields. An empty reply throws InvalidOperationException, while any
 * non-empty reply is deserialized whatever its HTTP status.
 */
using Newtonsoft.Json;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Fiscal.Provider;
using RestSharp;
using System;

namespace RalsaZo.Utils
{
    /// <summary>
    /// The ERP's client of its invoice issuer service: each call posts the document as JSON to
    /// {InvoiceIssuerUrl}/{operation} with the install token, the user token and the certificate,
    /// and reads back the service's answer.
    /// </summary>
    public class InvoiceIssuer
    {
        private readonly string certificateName;
        private readonly string certificatePassword;
        private readonly string token;
        private readonly string userToken;
        private readonly ILogger logger;
        /// <summary>
        /// Sent as the InHomologation header only when it has a value; null leaves the header off.
        /// </summary>
        private readonly bool? inHomologation;
        /// <summary>
        /// Sent Base64-encoded in the ClientInstallCert header; null leaves the header off.
        /// </summary>
        private readonly byte[] clientInstallCert;

        /// <summary>
        /// Only stores its arguments; nothing is validated or contacted until an operation is
        /// called.
        /// </summary>
        public InvoiceIssuer(string certificateName, string certificatePassword, string token, string userToken, ILogger logger, bool? inHomologation = null, byte[] clientInstallCert = null)
        {
            this.certificateName = certificateName;
            this.certificatePassword = certificatePassword;
            this.token = token;
            this.userToken = userToken;
            this.logger = logger;
            this.inHomologation = inHomologation;
            this.clientInstallCert = clientInstallCert;
        }

        /// <summary>
        /// Anonymous members serialize under their own names, so the body is {"invoice": ...,
        /// "ClientId": ...}; a null installAttributes throws before any request is made.
        /// </summary>
        public ResponseInvoiceIssuer Send(Invoice invoice, InstallAttributes installAttributes) => Post<ResponseInvoiceIssuer>("Send", new { invoice, installAttributes.ClientId });

        public ResponseInvoiceIssuer Issue(Invoice invoice, InstallAttributes installAttributes) => Post<ResponseInvoiceIssuer>("Issue", new { invoice, installAttributes.ClientId });

        public ResponseInvoiceIssuer Inquire(Invoice invoice) => Post<ResponseInvoiceIssuer>("Inquire", new { invoice });

        public ResponseInvoiceIssuer Consult(Consult consult, InstallAttributes installAttributes) => Post<ResponseInvoiceIssuer>("Consult", new { consult, installAttributes.ClientId });

        public ResponseInvoiceIssuer EventManifest(Incident incident) => Post<ResponseInvoiceIssuer>("EventManifest", new { incident });

        public ResponseInvoiceIssuer GenerateXml(Invoice invoice, InstallAttributes installAttributes, bool? signXml) => Post<ResponseInvoiceIssuer>("GenerateXml", new { invoice, installAttributes.ClientId, signXml });

        public ResponseInvoiceIssuer Contingency(Invoice invoice, int method) => Post<ResponseInvoiceIssuer>("Contingency", new { invoice, method });

        public ResponseInvoiceIssuer GenerateContingency(Invoice invoice) => Post<ResponseInvoiceIssuer>("GenerateContingency", new { invoice });

        public ResponseInvoiceIssuer Cancel(Invoice invoice) => Post<ResponseInvoiceIssuer>("Cancel", new { invoice });

        public ResponseInvoiceIssuer GenerateDanfe(Invoice invoice, InvoiceGenerationModeEnum generationMode) => Post<ResponseInvoiceIssuer>("GenerateDanfe", new { invoice, generationMode });

        public ResponseInvoiceIssuer Calc(Invoice invoice) => Post<ResponseInvoiceIssuer>("Calc", new { invoice });

        public ResponseInvoiceIssuer ProcessSignAndSendResults(Invoice invoice, Provider provider, string certificate, string xmlSendResponse, InstallAttributes installAttributes) =>
            Post<ResponseInvoiceIssuer>("ProcessSignAndSendResults", new { invoice, provider, certificate, xmlSendResponse, installAttributes.ClientId });

        /// <summary>
        /// The request object is the whole body, so its properties sit at the top level of the JSON
        /// rather than under a named member.
        /// </summary>
        public ResponseInvoiceIssuer SignXml(SignXmlRequest request) => Post<ResponseInvoiceIssuer>("SignXml", request);

        public ResponseInvoiceIssuerCheckProviderEnabled CheckProviderEnabled(int stateCode, int cityCode) => Post<ResponseInvoiceIssuerCheckProviderEnabled>("CheckProviderEnabled", new { stateCode, cityCode });

        public ResponseInvoiceIssuerRegisterNFSeIssuer RegisterNFSeIssuer(IssuerData issuerData) => Post<ResponseInvoiceIssuerRegisterNFSeIssuer>("RegisterNFSeIssuer", issuerData);

        private T Post<T>(string operation, object body)
        {
            // A logger with settings supplies the URL from its AppSettings; a null logger, null
            // settings or an empty dictionary (Count 0) falls back to the global configuration.
            var url = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Configuration.GetString("InvoiceIssuerUrl", null, true)
                : Configuration.GetStringFromDictionary(logger.AppSettings, "InvoiceIssuerUrl", null, true);

            var client = new RestClient(url);
            var request = new RestRequest(operation, Method.Post);
            // Null credentials become empty headers, so these four headers are sent on every call.
            request.AddHeader("Token", token ?? string.Empty);
            request.AddHeader("UserToken", userToken ?? string.Empty);
            request.AddHeader("CertificateName", certificateName ?? string.Empty);
            request.AddHeader("CertificatePassword", certificatePassword ?? string.Empty);
            // bool.ToString gives "True" or "False".
            if (inHomologation.HasValue)
                request.AddHeader("InHomologation", inHomologation.Value.ToString());
            if (clientInstallCert != null)
                request.AddHeader("ClientInstallCert", Convert.ToBase64String(clientInstallCert));
            request.AddStringBody(JsonConvert.SerializeObject(body), DataFormat.Json);

            // RestSharp's Execute reports transport failures in the response instead of throwing,
            // leaving Content empty, StatusCode 0 and the reason in ErrorMessage.
            var response = client.Execute(request);
            if (string.IsNullOrEmpty(response.Content))
                throw new InvalidOperationException($"Emissor de notas sem resposta em {operation}: {(int)response.StatusCode} {response.ErrorMessage}");

            // A reply of the JSON literal null yields null for T, and text that is not JSON throws
            // a Newtonsoft exception.
            return JsonConvert.DeserializeObject<T>(response.Content);
        }
    }
}
