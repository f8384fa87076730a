/*
 * Calls a SOAP voucher service at the configured Welvanor URL for three operations: get a voucher,
 * get a voucher's status, and create a voucher under a negotiation. Each call builds a nonce,
 * concatenates the user, nonce and the request's own field values into a message, and signs it
 * with GetHmac. The same nonce and values are then written into the XML envelope, so the signed
 * message and the sent fields must stay in step. A non-OK reply is logged with a GUID error
 * reference and thrown as an exception. Otherwise the text of the operation's Return element is
 * parsed as JSON into the response model.
 */
using RalsaZo.Library;
using RalsaZo.Models.Partners.Welvanor;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace RalsaZo.Business.Partners.Welvanor
{
    using Configuration = RalsaZo.Library.Configuration;
    public class WelvanorApiClient
    {
        private RestClient restClient;
        private RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        /// <summary>
        /// The secret key is read once in the constructor and used only inside GetHkey, never
        /// written into a request body.
        /// </summary>
        private string key;
        private string user;
        private string negotiation;
        private string product;
        private string logPrefix = "Welvanor";

        public WelvanorApiClient(RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.logger = logger;

            var options = new RestClientOptions(Configuration.GetString("Welvanor:Url"))
            {
                MaxTimeout = -1
            };

            restClient = new RestClient(options);
            key = Configuration.GetString("Welvanor:Key");
            user = Configuration.GetString("Welvanor:User");
            product = Configuration.GetString("Welvanor:ProductID");
            negotiation = Configuration.GetString("Welvanor:NegotiationID");
        }

        public GetVoucherResponse GetVoucher(string upstoreOrderId, string companyOfficialName, string companyCnpj, bool restrictToCompany = true)
        {
            string nonce = GetNonce();

            // Special characters are stripped, then diacritics. This cleaned name is used both in
            // the signed message and in Sugestao, so the two match.
            string validCompanyOfficialName = Text.RemoveDiacritics(Text.RemoveSpecialCharacters(companyOfficialName));
            // The message order is user, nonce, product, order id, name, CNPJ and "true"/"false",
            // which is the envelope's element order with Serial left out. With restrictToCompany
            // false, the message ends in "false".
            string m = user + nonce + product + upstoreOrderId + validCompanyOfficialName + companyCnpj + (restrictToCompany ? "true" : "false");

            string hmac = GetHmac(nonce, m);

            var request = new RestRequest()
            {
                Method = Method.Post
            };
            request.AddHeader("Content-Type", "text/xml; charset=utf-8");
            request.AddHeader("SOAPAction", "Getvoucher");
            string body = $@"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soap:Body>
    <Getvoucher>
      <Usuario>{user}</Usuario>
      <Nonce>{nonce}</Nonce>
      <Codproduto>{product}</Codproduto>
      <Codvenda>{upstoreOrderId}</Codvenda>
      <Sugestao>{validCompanyOfficialName}</Sugestao>
      <CpfCnpj>{companyCnpj}</CpfCnpj>
      <Restrito>{(restrictToCompany ? "true" : "false")}</Restrito>
      <Hmac>{hmac}</Hmac>
      <Serial>{string.Empty}</Serial>
    </Getvoucher>
  </soap:Body>
</soap:Envelope>
";

            string logDescription = $"{this.logPrefix} -- {"GetvoucherRequest"} -- {request.Method.ToString()}";
            request.AddParameter("text/xml", body, ParameterType.RequestBody);
            var timer = Stopwatch.StartNew();
            RestResponse response = restClient.Execute(request);

            // IsSuccessful alone accepts any completed 2xx reply, while the extra check rejects
            // everything but 200. For example, a 202 reply would throw here.
            if (!response.IsSuccessful || response.StatusCode != HttpStatusCode.OK)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- {"ErrorRef:" + errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

                throw new Exception($"{this.logPrefix} ApiClient -- Erro ao obter voucher -- " + "ErrorRef:" + errorRef);
            }

            // XName without a namespace matches only an un-namespaced GetvoucherReturn element. If
            // none is found, FirstOrDefault gives null and null is passed to
            // JsonHelper.Deserialize.
            var result = JsonHelper.Deserialize<GetVoucherResponse>(System.Xml.Linq.XDocument.Parse(response.Content).Descendants("GetvoucherReturn").FirstOrDefault()?.Value);

            logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return result;
        }

        public GetVoucherStatusResponse GetVoucherStatus(string voucher)
        {
            string nonce = GetNonce();
            
            // Status lookups sign only the user, nonce and voucher code, matching the three data
            // elements of Situacaovoucher.
            string m = user + nonce + voucher;

            string hmac = GetHmac(nonce, m);
            
            var request = new RestRequest()
            {
                Method = Method.Post
            };
            request.AddHeader("Content-Type", "text/xml; charset=utf-8");
            request.AddHeader("SOAPAction", "Situacaovoucher");
            
            string body = $@"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soap:Body>
    <Situacaovoucher>
      <Usuario>{user}</Usuario>
      <Nonce>{nonce}</Nonce>
      <Voucher>{voucher}</Voucher>
      <Hmac>{hmac}</Hmac>
    </Situacaovoucher>
  </soap:Body>
</soap:Envelope>
";

            string logDescription = $"{this.logPrefix} -- {"GetvoucherRequest"} -- {request.Method.ToString()}";
            request.AddParameter("text/xml", body, ParameterType.RequestBody);
            var timer = Stopwatch.StartNew();
            RestResponse response = restClient.Execute(request);

            if (!response.IsSuccessful || response.StatusCode != HttpStatusCode.OK)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- {"ErrorRef:" + errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

                throw new Exception($"{this.logPrefix} ApiClient -- Erro ao obter status do voucher -- " + "ErrorRef:" + errorRef);
            }

            // The element text is treated as JSON, as in GetVoucher, and is returned without a
            // status check.
            var result = JsonHelper.Deserialize<GetVoucherStatusResponse>(System.Xml.Linq.XDocument.Parse(response.Content).Descendants("SituacaovoucherReturn").FirstOrDefault()?.Value);

            logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return result;
        }

        public CreateVoucherResponse CreateVoucher(string upstoreOrderId, string companyOfficialName, string companyCnpj, bool restrictToCompany = true)
        {
            string nonce = GetNonce();

            string validCompanyOfficialName = Text.RemoveDiacritics(Text.RemoveSpecialCharacters(companyOfficialName));
            // The order id appears twice, once as Codvenda and once as Sequencia, with the
            // negotiation id between them. The message must keep this order to match the envelope.
            // ToString on a string leaves the value unchanged.
            string m = user + nonce + product + upstoreOrderId + negotiation + upstoreOrderId.ToString() + validCompanyOfficialName + companyCnpj + (restrictToCompany ? "true" : "false");

            string hmac = GetHmac(nonce, m);

            var request = new RestRequest()
            {
                Method = Method.Post
            };
            request.AddHeader("Content-Type", "text/xml; charset=utf-8");
            request.AddHeader("SOAPAction", "Getvouchernegociacao");
            string body = $@"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soap:Body>
    <Getvouchernegociacao>
      <Usuario>{user}</Usuario>
      <Nonce>{nonce}</Nonce>
      <Codproduto>{product}</Codproduto>
      <Codvenda>{upstoreOrderId}</Codvenda>
      <Negociacao>{negotiation}</Negociacao>
      <Sequencia>{upstoreOrderId}</Sequencia>
      <Sugestao>{validCompanyOfficialName}</Sugestao>
      <CpfCnpj>{companyCnpj}</CpfCnpj>
      <Restrito>{(restrictToCompany ? "true" : "false")}</Restrito>
      <Hmac>{hmac}</Hmac>
      <Serial>{string.Empty}</Serial>
    </Getvouchernegociacao>
  </soap:Body>
</soap:Envelope>
";

            string logDescription = $"{this.logPrefix} -- {"GetvoucherRequest"} -- {request.Method.ToString()}";
            request.AddParameter("text/xml", body, ParameterType.RequestBody);
            var timer = Stopwatch.StartNew();
            RestResponse response = restClient.Execute(request);

            if (!response.IsSuccessful || response.StatusCode != HttpStatusCode.OK)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- {"ErrorRef:" + errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

                throw new Exception($"{this.logPrefix} ApiClient -- Erro ao obter voucher -- " + "ErrorRef:" + errorRef);
            }

            // The Return element lookup follows the operation name Getvouchernegociacao, not
            // Getvoucher.
            var result = JsonHelper.Deserialize<CreateVoucherResponse>(System.Xml.Linq.XDocument.Parse(response.Content).Descendants("GetvouchernegociacaoReturn").FirstOrDefault()?.Value);

            // When status is 1 and the voucher field is empty but mensagem has text, the code is
            // moved from mensagem into voucher. For example, status 1, voucher "", mensagem "X9"
            // becomes voucher "X9", mensagem "".
            if (result.status == 1 && string.IsNullOrEmpty(result.voucher) && !string.IsNullOrEmpty(result.mensagem))
            {
                result.voucher = result.mensagem;
                result.mensagem = string.Empty;
            }

            logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

            return result;
        }

        #region Métodos privados utilizados
        /// <summary>
        /// Builds the nonce as Unix seconds (cast to int) followed by four random digits from 1000
        /// to 9998, since Next's upper bound is exclusive. For example, 1000000000 seconds and 1234
        /// give "10000000001234".
        /// </summary>
        private string GetNonce()
        {
            var timestamp = ((int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            var rnd = new Random();
            var random = rnd.Next(1000, 9999).ToString();
            return timestamp + random;
        }

        /// <summary>
        /// The nonce comes first and the secret key second, so the key used in GetHmac changes with
        /// every request.
        /// </summary>
        private string GetHkey(string nonce)
        {
            return nonce + key;
        }

        /// <summary>
        /// Computes H(H(k) + H(k + m)) with k = nonce + key. Each H yields 64 lowercase hex chars,
        /// so the last hash runs over a 128-char string and returns 64 chars.
        /// </summary>
        private string GetHmac(string nonce, string m)
        {
            string k = this.GetHkey(nonce);
            var h_k_1 = H(k);
            var h_k_2 = H(k + m);
            return H(h_k_1 + h_k_2);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input with SHA-256 and renders them as lowercase two-digit
        /// hex, giving 64 chars.
        /// </summary>
        private string H(string input)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }

                return builder.ToString();
            }
        }
        #endregion
    }
}
