/*
 * Renders a RestSharp request as a single curl command line. The method, headers, query parameters
 * and JSON body each become curl options, and the final quoted URL is resolved by RestSharp from
 * the base address and the request.
 */
using RestSharp;
using System;
using System.Linq;
using System.Text;

namespace RalsaZo.Utils
{
    public class RequestHelper
    {
        public static string GetCurlCommand(RestRequest request, string requestUri)
        {
            var curl = new StringBuilder("curl");
            var extensionClient = new RestClient(requestUri);

            curl.Append(" -X ").Append(request.Method);
            // Each header becomes its own -H option, and names and values are inserted as they
            // are.
            foreach (var header in request.Parameters.Where(p => p.Type == RestSharp.ParameterType.HttpHeader))
                curl.Append(" -H \"").Append(header.Name).Append(": ").Append(header.Value).Append("\"");

            foreach (var param in request.Parameters.Where(p => p.Type == RestSharp.ParameterType.QueryString))
                curl.Append(" -G --data-urlencode \"").Append(param.Name).Append("=").Append(param.Value).Append("\"");

            // Only the first body parameter is used. Its double quotes are backslash-escaped so
            // the JSON survives inside the quoted --data argument, e.g. {"a":1} becomes
            // "{\"a\":1}". A JSON content type is always declared.
            var body = request.Parameters.FirstOrDefault(p => p.Type == RestSharp.ParameterType.RequestBody);
            if (body != null)
            {
                var json = body.Value.ToString().Replace("\"", "\\\"");
                curl.Append(" -H \"Content-Type: application/json\"");
                curl.Append(" --data \"").Append(json).Append("\"");
            }

            // The URL comes from a client created on requestUri, so RestSharp itself combines the
            // resource and parameters with that base.
            var path = extensionClient.BuildUri(request);

            curl.Append(" \"").Append(path.AbsoluteUri).Append("\"");
            return curl.ToString();
        }
    }
}
