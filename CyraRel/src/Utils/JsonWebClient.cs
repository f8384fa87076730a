using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace CyraRel.Utils
{
    /// <summary>
    /// Cliente HTTP que envia e recebe objetos em JSON
    /// </summary>
    public class JsonWebClient
    {
        public string UserAgent { get; set; }

        /// <summary>
        /// 100000 ms is 100 seconds, the same as the HttpWebRequest default.
        /// </summary>
        public int TimeOutMilliseconds { get; set; } = 100000;

        public T PostObjReturnObject<T>(Uri uri, object request)
        {
            var httpRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/json; charset=UTF-8";
            httpRequest.Accept = "application/json";
            httpRequest.UserAgent = UserAgent;
            httpRequest.Timeout = TimeOutMilliseconds;

            // The body is UTF-8 to match the charset in ContentType. The request stream is closed
            // before GetResponse, so the body is complete when the response is read.
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            using (var requestStream = httpRequest.GetRequestStream())
                requestStream.Write(body, 0, body.Length);

            // A non-success HTTP status makes GetResponse throw WebException, so no JSON is read.
            using (var httpResponse = (HttpWebResponse)httpRequest.GetResponse())
            using (var reader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }
    }
}
