/*
 * Hosts a WCF web service over HTTP or HTTPS at a URL built from a domain, port and folder, and
 * tests a URL by downloading it. The constructor fixes the URL and installs a process-wide
 * certificate check. Start builds a streamed web binding with large quotas and long timeouts, adds
 * a custom content type mapper and opens the host, and Stop closes it. CheckServiceAsync reports
 * its outcome only through the CheckServiceCompleted event.
 */
using System;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.Library.WCF
{
    public class TransferServiceHost
    {
        public string Domain { get; set; }
        public int Port { get; set; }
        public bool UseSSL { get; set; }
        public string Url { get; private set; }

        private WebServiceHost svcWebHost = null;

        /// <summary>
        /// On success, result holds the downloaded bytes and exception is null. On failure, result
        /// is null.
        /// </summary>
        public delegate void CheckServiceCompletedEventHandler(bool success, byte[] result, Exception exception);
        public event CheckServiceCompletedEventHandler CheckServiceCompleted;

        public TransferServiceHost(string domain, int port, bool useSSL = false, string folder = "Transfer")
        {
            Domain = domain;
            Port = port;
            UseSSL = useSSL;
            if (useSSL)
                Url = string.Format("https://{0}:{1}/{2}", domain, port, folder);
            else
                Url = string.Format("http://{0}:{1}/{2}", domain, port, folder);

            // ServicePointManager is static, so this callback covers every HttpWebRequest in the
            // process, and the most recently constructed instance replaces any earlier callback. A
            // certificate with no policy errors passes. Otherwise it passes only when the sender
            // is an HttpWebRequest whose host equals this domain, ignoring case.
            ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
            {
                if (errors == SslPolicyErrors.None)
                    return true;
                HttpWebRequest request = sender as HttpWebRequest;
                return request != null && request.RequestUri != null
                    && string.Equals(request.RequestUri.Host, domain, StringComparison.OrdinalIgnoreCase);
            };
        }

        public void Start(Type serviceType, Type implementedContract)
        {
            EndpointAddress address = new EndpointAddress(Url);

            svcWebHost = new WebServiceHost(serviceType, address.Uri);

            WebHttpBinding binding;
            if (UseSSL)
                binding = new WebHttpBinding(WebHttpSecurityMode.Transport);
            else
                binding = new WebHttpBinding();

            // Streamed mode passes request and response bodies through as streams instead of
            // buffering each one whole.
            binding.TransferMode = TransferMode.Streamed;
            // Every quota and size limit is raised to int.MaxValue so that large transfers are not
            // rejected by the default limits.
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.CloseTimeout = new TimeSpan(4, 0, 0);
            binding.OpenTimeout = new TimeSpan(4, 0, 0);
            binding.ReceiveTimeout = new TimeSpan(4, 0, 0);
            binding.SendTimeout = new TimeSpan(4, 0, 0);
            binding.AllowCookies = false;
            binding.BypassProxyOnLocal = false;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.TransferMode = TransferMode.Streamed;
            binding.UseDefaultWebProxy = true;

            // Wrapping the binding in a CustomBinding exposes its
            // WebMessageEncodingBindingElement, whose content type mapper is then replaced with
            // RawContentTypeMapper.
            CustomBinding jsonBinding = new CustomBinding(binding);
            jsonBinding.Elements.Find<WebMessageEncodingBindingElement>().ContentTypeMapper = new RawContentTypeMapper();
            svcWebHost.AddServiceEndpoint(implementedContract, jsonBinding, address.Uri).Behaviors.Add(new JsonWebHttpBehavior());
            // Mono's default lets 10 calls in at once
            svcWebHost.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentCalls = 100, MaxConcurrentSessions = 100 });

            // Changed only if the host already carries a debug behavior. In that case, fault
            // responses include exception details.
            var debug = svcWebHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>();
            if (debug != null)
            {
                debug.IncludeExceptionDetailInFaults = true;
            }

            svcWebHost.Open();
        }

        /// <summary>
        /// The catch sees only failures raised before the download starts, such as a malformed
        /// urlTest. Later outcomes arrive through webClient_DownloadDataCompleted.
        /// </summary>
        public void CheckServiceAsync(string urlTest)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(webClient_DownloadDataCompleted);
                    webClient.DownloadDataAsync(new Uri(urlTest));
                }
            }
            catch (Exception ex)
            {
                if (CheckServiceCompleted != null)
                    CheckServiceCompleted(false, null, ex);
            }
        }

        /// <summary>
        /// Each branch raises CheckServiceCompleted at most once, and only when a handler is
        /// attached. A WebException and any other error are reported the same way, with no result.
        /// </summary>
        void webClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (e.Error is WebException)
                {
                    var webEx = (WebException)e.Error;
                    if (CheckServiceCompleted != null)
                        CheckServiceCompleted(false, null, webEx);
                }
                else if (CheckServiceCompleted != null)
                    CheckServiceCompleted(false, null, e.Error);
            }
            else
            {
                if (CheckServiceCompleted != null)
                    CheckServiceCompleted(true, e.Result, null);
            }
        }

        /// <summary>
        /// Can be called more than once or before Start. Exceptions from Close are swallowed, and
        /// when one occurs svcWebHost stays set.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (svcWebHost != null)
                {
                    svcWebHost.Close();
                    svcWebHost = null;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
