/*
 * Declares an HTTP client whose add methods set certificates, headers and a SOAP body, and whose
 * get and post calls return the response as a string or as type T.
 */
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Security.Certificates;

namespace RalsaZo.Interfaces.Net
{
    public interface IHttpClient
    {
        void addCertificate(ICertificate certificate);
        void addHeader(string key, string value);
        void addSoapBody(string body, string contentType);

        string get(RequestInfoFennovio requestInfoFennovio, string urlPath);
        T get<T>(RequestInfoFennovio requestInfoFennovio, string urlPath);
        string post(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null);
        T post<T>(RequestInfoFennovio requestInfoFennovio, string urlPath, string body = null);
    }
}
