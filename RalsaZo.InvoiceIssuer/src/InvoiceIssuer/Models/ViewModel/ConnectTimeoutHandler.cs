/*
 * Swaps the HttpClientHandler that RestSharp builds for a SocketsHttpHandler that carries a
 * connect timeout, and classifies exceptions as timeouts. Apply finds SocketsHttpHandler by name
 * through reflection, copies the old handler's settings onto it and disposes the old one. The
 * original handler is returned unchanged when it is of another kind, when the type is missing or
 * when any step throws. RestSharpRequest uses IsTimeout on the error of a failed request.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;

namespace RalsaZo.InvoiceIssuer.Models.ViewModel
{
    /// <summary>
    /// Aplica o tempo limite de estabelecimento de conexão.
    /// </summary>
    internal static class ConnectTimeoutHandler
    {
        /// <summary>
        /// Converte o HttpClientHandler configurado pelo RestSharp em um SocketsHttpHandler
        /// com tempo limite de conexão aplicado, preservando proxy, certificados, cookies e
        /// políticas de redirecionamento/compressão. Se o manipulador configurado não for um
        /// HttpClientHandler, ou se o SocketsHttpHandler não estiver disponível, o manipulador
        /// original é mantido.
        /// </summary>
        public static HttpMessageHandler Apply(HttpMessageHandler configured, TimeSpan connectTimeout)
        {
            if (!(configured is HttpClientHandler clientHandler))
            {
                return configured;
            }

            // The type is resolved at run time by assembly-qualified name. Null means the running
            // framework does not provide it, so the configured handler is kept.
            Type socketsHandlerType = Type.GetType(
                "System.Net.Http.SocketsHttpHandler, System.Net.Http");
            if (socketsHandlerType == null)
            {
                return configured;
            }

            try
            {
                object handler = Activator.CreateInstance(socketsHandlerType);
                Set(socketsHandlerType, handler, "ConnectTimeout", connectTimeout);

                Set(socketsHandlerType, handler, "AllowAutoRedirect", clientHandler.AllowAutoRedirect);
                Set(socketsHandlerType, handler, "MaxAutomaticRedirections", clientHandler.MaxAutomaticRedirections);
                Set(socketsHandlerType, handler, "AutomaticDecompression", clientHandler.AutomaticDecompression);
                Set(socketsHandlerType, handler, "PreAuthenticate", clientHandler.PreAuthenticate);
                Set(socketsHandlerType, handler, "MaxConnectionsPerServer", clientHandler.MaxConnectionsPerServer);
                Set(socketsHandlerType, handler, "UseCookies", clientHandler.UseCookies);

                // Cookie container, proxy and credentials are copied only when they are in use or
                // set; otherwise the new handler keeps its own defaults.
                if (clientHandler.UseCookies)
                {
                    Set(socketsHandlerType, handler, "CookieContainer", clientHandler.CookieContainer);
                }

                Set(socketsHandlerType, handler, "UseProxy", clientHandler.UseProxy);
                if (clientHandler.UseProxy && clientHandler.Proxy != null)
                {
                    Set(socketsHandlerType, handler, "Proxy", clientHandler.Proxy);
                }

                if (clientHandler.Credentials != null)
                {
                    Set(socketsHandlerType, handler, "Credentials", clientHandler.Credentials);
                }

                // The protocol set is copied, and revocation checking is Online when the old
                // handler checked the revocation list and NoCheck otherwise.
                var sslOptions = new SslClientAuthenticationOptions
                {
                    EnabledSslProtocols = clientHandler.SslProtocols,
                    CertificateRevocationCheckMode = clientHandler.CheckCertificateRevocationList
                        ? System.Security.Cryptography.X509Certificates.X509RevocationMode.Online
                        : System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck
                };
                // Client certificates carry over only when the old handler was in Manual mode and
                // held at least one.
                if (clientHandler.ClientCertificateOptions == ClientCertificateOption.Manual
                    && clientHandler.ClientCertificates.Count > 0)
                {
                    sslOptions.ClientCertificates = new System.Security.Cryptography.X509Certificates.X509CertificateCollection(
                        clientHandler.ClientCertificates);
                }
                var validationCallback = clientHandler.ServerCertificateCustomValidationCallback;
                if (validationCallback != null)
                {
                    // The callback is adapted to the SslStream signature. The sender is cast with
                    // as, so it becomes null when it is not an HttpRequestMessage, and a non-null
                    // certificate is wrapped in a new X509Certificate2.
                    sslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                        validationCallback(
                            sender as HttpRequestMessage,
                            certificate == null
                                ? null
                                : new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate),
                            chain,
                            errors);
                }

                Set(socketsHandlerType, handler, "SslOptions", sslOptions);

                // Disposal comes last, after every value has been read, so a failure anywhere
                // above falls back to a handler that is still usable.
                clientHandler.Dispose();
                return (HttpMessageHandler)handler;
            }
            catch
            {
                return configured;
            }
        }

        /// <summary>
        /// GetProperty returns null for an unknown name, so an absent property is skipped without
        /// an exception and keeps its default.
        /// </summary>
        private static void Set(Type type, object instance, string property, object value)
        {
            type.GetProperty(property)?.SetValue(instance, value);
        }

        public static bool IsTimeout(Exception exception)
        {
            // Walks the exception and its InnerException chain. For example, a wrapper around a
            // SocketException with SocketError.TimedOut returns true, and any
            // OperationCanceledException counts as a timeout.
            for (var actual = exception; actual != null; actual = actual.InnerException)
            {
                if (actual is TimeoutException || actual is OperationCanceledException)
                {
                    return true;
                }

                if (actual is SocketException socketException && socketException.SocketErrorCode == SocketError.TimedOut)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
