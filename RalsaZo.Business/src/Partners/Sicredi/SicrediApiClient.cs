/*
 * Sends Sicredi Pix charge operations (create, query, cancel) by wrapping each HTTP method, path,
 * access token and JSON body in a "pixRequest" event. The event goes to
 * AmazonHelper.ExecuteLambdaFunction under the name "RalsaZoSicrediPix", and the returned
 * PixLambdaResponse is unwrapped, with its body holding the Sicredi JSON. GetToken uses the same
 * function with an "auth" event to obtain an AccessToken, and the Pix methods take a token string
 * that they forward as authorizationToken. Each Pix call logs the request and its outcome with
 * elapsed milliseconds. Failed create and cancel outcomes get a GUID error reference, and their
 * response passes through CheckErrorResponse so it carries a non-empty status.
 */
using RalsaZo.Models.Partners.Sicredi;
using RalsaZo.Models.Partners.Sicredi.Pix;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Diagnostics;
using System.Text;
using RestSharp.Authenticators;
using RalsaZo.Library;

namespace RalsaZo.Business.Partners.Sicredi
{
    using Configuration = RalsaZo.Library.Configuration;
    public class SicrediApiClient
    {
        private RestClient restClient;
        private RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        private string apiUrl;

        public SicrediApiClient(RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.logger = logger;
            this.apiUrl = Configuration.GetString("Sicredi:ApiUrl");
            this.restClient = new RestClient(this.apiUrl);
        }

        /// <summary>
        /// Sends the client credentials as an "auth" event and deserializes twice: first the
        /// function's envelope, then its body string as the AccessToken. The body is read without
        /// checking the envelope's statusCode.
        /// </summary>
        public AccessToken GetToken(string clientId, string clientSecret)
        {
            var lambdaRequest = new RequestLambdaAccessToken()
            {
                eventType = "auth",
                clientKey = clientId,
                clientSecret = clientSecret
            };

            var lambdaRequestJson = JsonHelper.Serialize(lambdaRequest);
            var lambdaResponseJson = AmazonHelper.ExecuteLambdaFunction("RalsaZoSicrediPix", lambdaRequestJson);
            var lambdaResponse = JsonHelper.Deserialize<PixLambdaResponse>(lambdaResponseJson);
            var token = JsonHelper.Deserialize<AccessToken>(lambdaResponse.body);

            return token;
        }

        // Criar uma cobrança PIX e gerar o QR Code
        public SicrediPixQrCodeDynamicCreatePaymentResponse PixBillingCreation(string accessToken, SicrediPixQrCodeDynamicCreatePaymentRequest partner)
        {
            // Cria um textId baseado em GUID encurtado
            string txId = "ZENVITIA" + Guid.NewGuid().ToString().Replace("-", "");
            // "ZENVITIA" (8 chars) plus a 32-digit hex GUID with dashes removed gives 40 chars.
            // Cutting to 35 keeps the prefix and the first 27 hex digits of the GUID.
            txId = txId.Substring(0, 35);

            var lambdaRequest = new PixLambdaRequest();
            lambdaRequest.eventType = "pixRequest";
            lambdaRequest.method = "PUT";
            // The PUT targets /api/v2/cob/{txId} with the id generated above, so each call creates
            // its charge under a new id.
            lambdaRequest.path = String.Format("/api/v2/cob/{0}", txId);
            lambdaRequest.authorizationToken = accessToken;
            // The charge payload is serialized on its own into postData, so it travels as a JSON
            // string inside the event JSON serialized below.
            lambdaRequest.postData = JsonHelper.Serialize(partner);

            var logDescription = string.Format("Sicredi -- {0} -- {1}", lambdaRequest.path, lambdaRequest.method);
            logger.WriteEvent(logDescription + " -- Request", "Content: " + lambdaRequest.postData);
            // The timer starts after the request log, so the logged milliseconds cover the
            // function call and deserialization only.
            var timer = Stopwatch.StartNew();

            var jsonRequest = JsonHelper.Serialize(lambdaRequest);
            var jsonResponse = AmazonHelper.ExecuteLambdaFunction("RalsaZoSicrediPix", jsonRequest);
            var lambdaResponse = JsonHelper.Deserialize<PixLambdaResponse>(jsonResponse);

            var response = JsonHelper.Deserialize<SicrediPixQrCodeDynamicCreatePaymentResponse>(lambdaResponse.body);
            response.status = "200";

            if (response.status.ToUpper().ToUpper() != "ATIVA")
            {
                // The same GUID goes into both the log title and its details, so the entry can be
                // found from either.
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(null, logDescription + " -- " + "ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {lambdaResponse.statusCode}; Content: {lambdaResponse.body}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

                // A fresh deserialization of the body is passed, so the object returned carries
                // the status from the body rather than the value assigned above. If that status is
                // empty, CheckErrorResponse sets "501".
                return CheckErrorResponse<SicrediPixQrCodeDynamicCreatePaymentResponse>(JsonHelper.Deserialize<SicrediPixQrCodeDynamicCreatePaymentResponse>(lambdaResponse.body));
            }

            logger.WriteEvent(logDescription + " -- OK", $"StatusCode: {lambdaResponse.statusCode}; Content: {lambdaResponse.body}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return response;
        }

        // Consultar uma cobrança PIX e ver o status do pagamento
        public SicrediPixQueryBillingStatusResponse PixQueryBillingStatus(string accessToken, SicrediPixQueryBillingStatusRequest partner)
        {
            var lambdaRequest = new PixLambdaRequest();
            lambdaRequest.eventType = "pixRequest";
            lambdaRequest.method = "GET";
            // The charge id comes from partner.txid, and the whole request object is still
            // serialized into postData even though the method is GET.
            lambdaRequest.path = String.Format("/api/v2/cob/{0}", partner.txid);
            lambdaRequest.authorizationToken = accessToken;
            lambdaRequest.postData = JsonHelper.Serialize(partner);

            var logDescription = string.Format("Sicredi -- {0} -- {1}", lambdaRequest.path, lambdaRequest.method);
            logger.WriteEvent(logDescription + " -- Request", "Content: " + lambdaRequest.postData);
            var timer = Stopwatch.StartNew();

            var jsonRequest = JsonHelper.Serialize(lambdaRequest);
            var jsonResponse = AmazonHelper.ExecuteLambdaFunction("RalsaZoSicrediPix", jsonRequest);
            var lambdaResponse = JsonHelper.Deserialize<PixLambdaResponse>(jsonResponse);

            // Unlike create and cancel, the query checks no status and returns whatever the body
            // deserializes to.
            var response = JsonHelper.Deserialize<SicrediPixQueryBillingStatusResponse>(lambdaResponse.body);

            logger.WriteEvent(logDescription + " -- OK", $"StatusCode: {lambdaResponse.statusCode}; Content: {lambdaResponse.body}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return response;
        }

        // Cancelar uma cobrança PIX
        public SicrediPixCancelBillingResponse PixCancelBilling(string accessToken, string txid, SicrediPixCancelBillingRequest partner)
        {
            var lambdaRequest = new PixLambdaRequest();
            lambdaRequest.eventType = "pixRequest";
            lambdaRequest.method = "PATCH";
            // Cancellation is a PATCH on the same /api/v2/cob/{txid} path used to create and query
            // the charge. The txid is passed separately from the request body.
            lambdaRequest.path = String.Format("/api/v2/cob/{0}", txid);
            lambdaRequest.authorizationToken = accessToken;
            lambdaRequest.postData = JsonHelper.Serialize(partner);

            var logDescription = string.Format("Sicredi -- {0} -- {1}", lambdaRequest.path, lambdaRequest.method);
            logger.WriteEvent(logDescription + " -- Request", "Content: " + lambdaRequest.postData);
            var timer = Stopwatch.StartNew();

            var jsonRequest = JsonHelper.Serialize(lambdaRequest);
            var jsonResponse = AmazonHelper.ExecuteLambdaFunction("RalsaZoSicrediPix", jsonRequest);
            var lambdaResponse = JsonHelper.Deserialize<PixLambdaResponse>(jsonResponse);

            var response = JsonHelper.Deserialize<SicrediPixCancelBillingResponse>(lambdaResponse.body);


            // Any status other than removal by the receiver, including a null one, counts as a
            // failed cancellation.
            if (response.status?.ToUpper().ToUpper() != "REMOVIDA_PELO_USUARIO_RECEBEDOR")
            {
                response.status = "500";

                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(null, logDescription + " -- " + "ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {lambdaResponse.statusCode}; Content: {lambdaResponse.body}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

                // The returned object is re-read from the body, so it has the status the API sent,
                // or "501" if that was empty.
                return CheckErrorResponse<SicrediPixCancelBillingResponse>(JsonHelper.Deserialize<SicrediPixCancelBillingResponse>(lambdaResponse.body));
            }

            logger.WriteEvent(logDescription + " -- OK", $"StatusCode: {lambdaResponse.statusCode}; Content: {lambdaResponse.body}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return response;
        }

        /// <summary>
        /// Retorna a mensagem de erro em caso de erros
        /// </summary>
        /// <param name="errorResponse"></param>
        /// <returns></returns>
        public string GetErrorMessage(SicrediApiBaseResponse errorResponse)
        {
            // A null or empty detail yields "", so callers never get null back. The errorResponse
            // argument itself must not be null.
            if (string.IsNullOrEmpty(errorResponse.detail))
            {
                return "";
            }
            else
            {
                return errorResponse.detail;
            }
        }

        private T CheckErrorResponse<T>(T errorResponse) where T : SicrediApiBaseResponse
        {
            // Case 1: a response that already has a status is returned unchanged, whatever that
            // status is.
            if (errorResponse != null &&
                !string.IsNullOrEmpty(errorResponse.status))
            {
                return errorResponse;
            }

            // Case 2: a response without a status gets "501" and is returned as the same instance.
            if (errorResponse != null)
            {
                errorResponse.status = "501";
                return errorResponse;
            }

            // Reached only without a response. Convert.ChangeType needs an IConvertible source
            // when the types differ, so this only succeeds when T is SicrediApiBaseResponse itself.
            return (T)Convert.ChangeType(new SicrediApiBaseResponse("501"), typeof(T));
        }
    }
}
