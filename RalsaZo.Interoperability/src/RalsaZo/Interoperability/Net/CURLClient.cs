/*
 * Wraps one curl easy handle to send GET and POST requests, applying the timeout, headers and an
 * optional client certificate just before each transfer. Callers configure the client through
 * AddHeader, AddCertificate and Timeout, then call GetInsecure or PostInsecure, which set the URL
 * (and body) and then go through PerformInsecure. That shared step reads the stored certificate
 * fields and header list, loads the PKCS#11 engine when first needed, and turns off host and peer
 * verification. Options set on the handle stay in place between requests, so one instance carries
 * state from one call to the next.
 */
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interoperability.Wrappers.CURL;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalsaZo.Interoperability.Net
{
    public class CURLClient : IDisposable
    {
        private readonly CURLEasyHandle _curlClientHandle;
        private CURLSlistHandle _curlHeaderSlistHandle;
        private IPKCS12Certificate _pkcs12ClientCertificate;
        private IPKCS11Certificate _pkcs11ClientCertificate;
        /// <summary>
        /// Starts as INITIALIZATION_ERROR so that the first PKCS#11 request loads the engine; once
        /// it is LOADED, later requests skip the load.
        /// </summary>
        private CURLEngineLoadStatus _pkcs11EngineStatus;
        private string _pkcs11EngineName;

        /// <summary>
        /// Transfer timeout in milliseconds, applied as TIMEOUT_MS on each request; the default of
        /// 60000 is 60 seconds.
        /// </summary>
        private int _timeout = 60000;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public CURLClient()
        {
            _curlClientHandle = CURLLibrary.Initialize();
            _pkcs11EngineStatus = CURLEngineLoadStatus.INITIALIZATION_ERROR;
        }

        public CURLResponse GetInsecure(string absoluteUrl)
        {
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.URL, absoluteUrl);
            return PerformInsecure();
        }

        public CURLResponse PostInsecure(string absoluteUrl, string data)
        {
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.URL, absoluteUrl);
            
            // The body size is set before COPYPOSTFIELDS so that curl copies exactly that many
            // bytes; it is counted with Encoding.Default, so "abc" gives 3.
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.POSTFIELDSIZE, Encoding.Default.GetByteCount(data));
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.COPYPOSTFIELDS, data);
            
            return PerformInsecure();
        }

        public CURLEngineLoadStatus LoadEngine(string pkcs11Library, string modulePath, string engineName)
        {
            // Both the status and the engine name are kept in fields, and PerformInsecure checks
            // the status to avoid loading the engine twice. The engine name passed on is always
            // "pkcs11".
            return _pkcs11EngineStatus = CURLLibrary.LoadEngine(pkcs11Library, modulePath, 
                _pkcs11EngineName = "pkcs11");
        }

        public void AddHeader(string key, string value)
        {
            // For example, key "Accept" and value "text/xml" give "Accept: text/xml".
            string hkvPair = string.Format("{0}: {1}", key, value);

            // The first header creates the list and later headers are appended to that same list,
            // so every header is sent on all following requests.
            if (_curlHeaderSlistHandle != null && !_curlHeaderSlistHandle.IsInvalid)
            {
                CURLLibrary.SListAppend(_curlHeaderSlistHandle, hkvPair);
                return;
            }

            _curlHeaderSlistHandle = CURLLibrary.SListCreate(hkvPair);
        }

        public void AddCertificate(ICertificate certificate)
        {
            // Types other than the three below are ignored, and a new certificate replaces the
            // stored one of the same kind. A PKCS#12 and a PKCS#11 certificate can both be stored;
            // in that case the PKCS#11 settings in PerformInsecure are applied last and overwrite
            // SSLCERT and SSLCERTTYPE.
            switch (certificate.Type)
            {
                case CertificateType.PKCS11:
                    {
                        if (certificate is IPKCS11Certificate pkcs11Certificate)
                        {
                            _pkcs11ClientCertificate = pkcs11Certificate;
                        }
                    }
                    break;
                case CertificateType.Windows:
                    {
                        // A Windows certificate is used only when it exposes a PKCS#11
                        // certificate; otherwise nothing is stored.
                        IWindowsCertificate windowsCertificate = certificate as IWindowsCertificate;

                        if (windowsCertificate.HasPKCS11CertificateSupport)
                        {
                            _pkcs11ClientCertificate = windowsCertificate.PKCS11Certificate;
                        }
                    }
                    break;
                case CertificateType.PKCS12:
                    {
                        _pkcs12ClientCertificate = certificate as IPKCS12Certificate;
                    }
                    break;
            }
        }

        public void Dispose()
        {
            _curlClientHandle.Dispose();
        }

        private CURLResponse PerformInsecure()
        {
            // The timeout is set again on each request, so a change to Timeout takes effect on the
            // next call.
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.TIMEOUT_MS, _timeout);
            // Setting both options to zero turns off the host-name and peer certificate checks on
            // every request.
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSL_VERIFYHOST, 0);
            CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSL_VERIFYPEER, 0);

            if (_pkcs12ClientCertificate != null)
            {
                // A CURL (PKCS#12) da implementação C tem affordance de usar o certificado em um arquivo.
                // Com a implementação C# dos certificados, o certificado faz uso unicamente do conteúdo do certificado
                // em memória, e nunca se preocupa em escrever o arquivo de certificado que o serviço usou
                // em disco, e muito menos manter uma referência de arquivo a ele.
                // Logo, impossível ACESSAR O ARQUIVO indicado por CertificatePath, porque este par de certificado e chave
                // foi usado unicamente em memória.
                if (string.IsNullOrEmpty(_pkcs12ClientCertificate.CertificatePath))
                {
                    throw new InvalidOperationException("O cliente HTTP CURL exige o certificado PKCS#12 em arquivo," +
                        " mas o certificado digital deste serviço está somente na memória." +
                        " Use o cliente HTTP padrão (RestSharp) ou um certificado PKCS#11.");
                }

                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLCERT, _pkcs12ClientCertificate.CertificatePath);
                CURLLibrary.SetOption(_curlClientHandle, CURLOption.KEYPASSWD, _pkcs12ClientCertificate.Password);
                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLCERTTYPE, "P12");
            }

            if (_pkcs11ClientCertificate != null)
            {
                // The PKCS#11 path runs only on Windows; on other platforms the request fails
                // before any engine option is set.
                if (!Platform.IsWindows) throw new PlatformNotSupportedException();

                // Valida se o engine PKCS#11 foi carregado antes, para evitar a exceção "engine already loaded" do cURL.
                if (_pkcs11EngineStatus != CURLEngineLoadStatus.LOADED)
                {
                    // Como nomes de biblioteca podem mudar, usamos o nome no qual estamos incluindo em "Installer",
                    // e o parâmetro esperado do engine contém este nome, a presumir que esta convenção deverá funcionar bem.
                    string moduleFilename = Resolver.ResolveApplicationLibrary(Library.PKCS11Engine);

                    // When the load fails, the failed status is kept, so the next request tries
                    // the load again before it throws.
                    _pkcs11EngineStatus = LoadEngine(moduleFilename, _pkcs11ClientCertificate.LibraryPath, "pkcs11");
                    if (_pkcs11EngineStatus != CURLEngineLoadStatus.LOADED)
                    {
                        throw new Exception("Não foi possível carregar a biblioteca para estabelecer comunicação segura. Verifique a instalação do RalsaZo Desktop e tente novamente.");
                    }
                }

                // https://github.com/OpenSC/libp11/blob/master/eng_pkcs11/README
                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLCERTTYPE, "ENG");
                // The certificate and the private key are both given as URIs and read through the
                // engine rather than from files.
                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLCERT, _pkcs11ClientCertificate.CertificateURI);

                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLKEYTYPE, "ENG");
                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLKEY, _pkcs11ClientCertificate.PrivateKeyURI);

                CURLLibrary.SetOption(_curlClientHandle, CURLOption.SSLENGINE, "pkcs11");
            }

            // The header list is attached only when one has been created and its handle is valid.
            if (_curlHeaderSlistHandle != null && !_curlHeaderSlistHandle.IsInvalid) 
                CURLLibrary.SetOption(_curlClientHandle, CURLOption.HTTPHEADER, _curlHeaderSlistHandle);

            // The result of the transfer is wrapped in a CURLResponse.
            return new CURLResponse(CURLLibrary.GetCURLResponse(_curlClientHandle));
        }

        public static string GetVersion()
        {
            // curl_version returns a pointer to an ANSI string, which is copied here into a
            // managed string.
            return Marshal.PtrToStringAnsi(CURLLibrary.curl_version());
        }
    }
}
