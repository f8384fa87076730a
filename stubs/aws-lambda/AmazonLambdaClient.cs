// Stand-in for AWSSDK.Lambda (not served): the Invoke call AmazonHelper makes, as a SigV4-signed POST to the Lambda API.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Amazon.Lambda
{
    public class InvocationType
    {
        /// <summary>
        /// Only RequestResponse exists here; AWSSDK's InvocationType also offers Event and DryRun.
        /// </summary>
        public static readonly InvocationType RequestResponse = new InvocationType("RequestResponse");
        public string Value { get; private set; }
        private InvocationType(string value) { Value = value; }
    }

    public class AmazonLambdaClient
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly RegionEndpoint region;

        public AmazonLambdaClient(string accessKey, string secretKey, RegionEndpoint region)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.region = region;
        }

        public async Task<Model.InvokeResponse> InvokeAsync(Model.InvokeRequest request, CancellationToken cancellationToken)
        {
            string host = "lambda." + region.SystemName + ".amazonaws.com";
            string path = "/2015-03-31/functions/" + Uri.EscapeDataString(request.FunctionName) + "/invocations";
            byte[] body = Encoding.UTF8.GetBytes(request.Payload ?? string.Empty);
            DateTime now = DateTime.UtcNow;
            string amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'");
            string date = now.ToString("yyyyMMdd");
            string payloadHash = Hex(SHA256.Create().ComputeHash(body));
            string invocationType = request.InvocationType != null ? request.InvocationType.Value : "RequestResponse";

            string canonicalHeaders = "host:" + host + "\nx-amz-date:" + amzDate + "\nx-amz-invocation-type:" + invocationType + "\n";
            string signedHeaders = "host;x-amz-date;x-amz-invocation-type";
            string canonicalRequest = "POST\n" + path + "\n\n" + canonicalHeaders + "\n" + signedHeaders + "\n" + payloadHash;
            string scope = date + "/" + region.SystemName + "/lambda/aws4_request";
            string stringToSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));
            byte[] key = Hmac(Encoding.UTF8.GetBytes("AWS4" + secretKey), date);
            key = Hmac(Hmac(Hmac(key, region.SystemName), "lambda"), "aws4_request");
            string signature = Hex(Hmac(key, stringToSign));

            var message = new HttpRequestMessage(HttpMethod.Post, "https://" + host + path) { Content = new ByteArrayContent(body) };
            message.Headers.TryAddWithoutValidation("x-amz-date", amzDate);
            message.Headers.TryAddWithoutValidation("x-amz-invocation-type", invocationType);
            message.Headers.TryAddWithoutValidation("Authorization", "AWS4-HMAC-SHA256 Credential=" + accessKey + "/" + scope + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);

            HttpResponseMessage response = await Http.SendAsync(message, cancellationToken).ConfigureAwait(false);
            byte[] payload = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            // A non-success status throws InvalidOperationException here, where AWSSDK throws its
            // AmazonLambdaException types, and no retry is made as the SDK's default retry policy
            // would.
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException("Lambda " + request.FunctionName + ": " + (int)response.StatusCode + " " + Encoding.UTF8.GetString(payload));
            // Only StatusCode and Payload are filled; the SDK's InvokeResponse also reports
            // FunctionError, which this stub never reads from the response.
            return new Model.InvokeResponse { StatusCode = (int)response.StatusCode, Payload = new MemoryStream(payload) };
        }

        private static byte[] Hmac(byte[] key, string data)
        {
            using (var hmac = new HMACSHA256(key))
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        private static string Hex(byte[] data)
        {
            var builder = new StringBuilder();
            foreach (byte b in data)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        public InvocationType InvocationType { get; set; }
        public string Payload { get; set; }
    }

    public class InvokeResponse
    {
        public int StatusCode { get; set; }
        public MemoryStream Payload { get; set; }
    }
}
