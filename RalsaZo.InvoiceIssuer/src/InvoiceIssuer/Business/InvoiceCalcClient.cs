/*
 * Posts a JSON body to a calculation service with RestSharp and returns the status code, content
 * and error message without inspecting them. The timeout is read from INVOICE_CALC_TIMEOUT_MS in
 * the configuration on each call and defaults to 8,000 ms.
 */
using Microsoft.Extensions.Configuration;
using RalsaZo.InvoiceIssuer.Interfaces.Business;
using RestSharp;
using System;
using System.Globalization;

namespace RalsaZo.InvoiceIssuer.Business
{
    public class InvoiceCalcClient : IInvoiceCalcClient
    {
        internal const string TimeoutKey = "INVOICE_CALC_TIMEOUT_MS";
        internal const int DefaultTimeoutMs = 8_000;

        private readonly IConfiguration _configuration;

        /// <summary>
        /// With no configuration, every call uses the default timeout.
        /// </summary>
        public InvoiceCalcClient()
            : this(null)
        {
        }

        public InvoiceCalcClient(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Resolve o timeout do cálculo a partir do value: "INVOICE_CALC_TIMEOUT_MS"
        /// vazio, ausente ou inválido cai no default; inválido emite aviso.
        /// </summary>
        internal static int ResolveTimeoutMs(IConfiguration configuration)
        {
            var raw = configuration?[TimeoutKey]?.Trim();
            if (string.IsNullOrEmpty(raw))
            {
                return DefaultTimeoutMs;
            }

            // NumberStyles.None rejects signs and separators, so "+500" or "8,000" fall back to
            // the default with a warning. "0" parses but fails the positive check, with the same
            // result.
            if (int.TryParse(raw, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed)
                && parsed > 0)
            {
                return parsed;
            }

            Console.Error.WriteLine(
                $"IBS_CBS_CALC_CONFIG {TimeoutKey} com valor inválido \"{raw}\": usando o padrão de {DefaultTimeoutMs} ms");
            return DefaultTimeoutMs;
        }

        public InvoiceCalcResponse Post(string baseUrl, string route, object body)
        {
            var options = new RestClientOptions(baseUrl)
            {
                Timeout = TimeSpan.FromMilliseconds(ResolveTimeoutMs(_configuration))
            };

            // A new client is created for each call and disposed when Post returns.
            using var client = new RestClient(options);
            client.AddDefaultHeader("Content-Type", "application/json");

            var request = new RestRequest(route, Method.Post);
            request.AddJsonBody(body);

            // By default Execute reports transport failures through ErrorMessage instead of
            // throwing, and the response copies that message through.
            var response = client.Execute(request);

            return new InvoiceCalcResponse
            {
                StatusCode = response.StatusCode,
                Content = response.Content,
                ErrorMessage = response.ErrorMessage
            };
        }
    }
}
