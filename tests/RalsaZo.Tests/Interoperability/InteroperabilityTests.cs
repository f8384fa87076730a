/*
 * Runs the certificate wrappers against real local tools. Pki uses openssl to build a throwaway
 * certificate authority with signed certificates in a temp folder. CURLClientTests starts a Python
 * TLS server that requires a client certificate from that authority and echoes the client's common
 * name, then posts to it through CURLClient with a PKCS#12 bundle. PKCS11CertificatesTests loads
 * the client key and certificate into a SoftHSM token and reads them back through
 * PKCS11Certificates. openssl, python3, softhsm2-util, pkcs11-tool and the SoftHSM library at its
 * fixed path must all be present.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.Interoperability.Net;
using RalsaZo.Interoperability.Security.Certificates;
using RalsaZo.Interoperability.Wrappers.CURL;
using Xunit;

namespace RalsaZo.Tests.Interoperability
{
    /// <summary>
    /// A temp folder with a CA, a server and a client certificate (openssl), removed on Dispose.
    /// </summary>
    public class Pki : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the folder name keeps fixtures apart when several exist at once.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "ralsazo-pki-" + Guid.NewGuid().ToString("N"));

        public Pki()
        {
            Directory.CreateDirectory(Dir);
            // ca must be issued first because server and client are signed with it. stranger is
            // self-signed, so the server's authority does not vouch for it.
            Issue("ca", "TestCA", null);
            Issue("server", "127.0.0.1", "ca");
            Issue("client", "client", "ca");
            Issue("stranger", "stranger", null);
            // The DER certificate and the unencrypted PKCS#8 key are the forms later imported into
            // the SoftHSM token.
            Run("openssl", "x509 -in client.crt -outform DER -out client.der");
            Run("openssl", "pkcs8 -topk8 -nocrypt -in client.key -out client.pk8");
            // Only client and stranger get a bundle; password 1234 is the one the CURL test passes
            // along.
            foreach (var name in new[] { "client", "stranger" })
                Run("openssl", $"pkcs12 -export -in {name}.crt -inkey {name}.key -out {name}.p12 -passout pass:1234");
        }

        /// <summary>
        /// Creates a 2048-bit RSA key and a request with the given CN. With no ca, the certificate
        /// is self-signed; otherwise ca.crt and ca.key sign it, and -CAcreateserial writes the
        /// serial file the first time. Each certificate is valid for one day.
        /// </summary>
        void Issue(string name, string cn, string ca)
        {
            Run("openssl", $"req -newkey rsa:2048 -nodes -keyout {name}.key -out {name}.csr -subj /CN={cn}");
            Run("openssl", ca == null ? $"x509 -req -in {name}.csr -signkey {name}.key -out {name}.crt -days 1"
                                      : $"x509 -req -in {name}.csr -CA {ca}.crt -CAkey {ca}.key -CAcreateserial -out {name}.crt -days 1");
        }

        public string PathOf(string file) => Path.Combine(Dir, file);

        /// <summary>
        /// Runs a tool inside Dir. When env is given, it is set as SOFTHSM2_CONF for that child
        /// process only. Both streams are read asynchronously before the wait so that a full pipe
        /// cannot stall the child. A run longer than 30 seconds or a nonzero exit fails the test,
        /// and the failure shows the tool's output.
        /// </summary>
        public void Run(string file, string args, string env = null)
        {
            var info = new ProcessStartInfo(file, args) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            if (env != null) info.EnvironmentVariables["SOFTHSM2_CONF"] = env;
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                Assert.True(process.WaitForExit(30000), file + " timed out");
                Assert.True(process.ExitCode == 0, file + " " + args + ": " + error.Result + output.Result);
            }
        }

        /// <summary>
        /// Removes the folder and everything in it.
        /// </summary>
        public void Dispose() => Directory.Delete(Dir, true);
    }

    public class CURLClientTests
    {
        /// <summary>
        /// The script uses only single quotes, so it can be wrapped in double quotes for python3
        /// -c. It exits after 60 seconds by alarm. It binds port 0 so the system picks a free port
        /// and prints that port first. It requires a client certificate checked against ca.crt, and
        /// it answers each POST with the peer's CN, the word got and the body.
        /// </summary>
        internal const string Server = @"import ssl,signal,http.server
signal.alarm(60)
class H(http.server.BaseHTTPRequestHandler):
    def log_message(self,*a): pass
    def do_POST(self):
        b=self.rfile.read(int(self.headers['Content-Length']))
        out=dict(x[0] for x in self.connection.getpeercert()['subject'])['commonName'].encode()+b' got '+b
        self.send_response(200);self.send_header('Content-Length',str(len(out)));self.end_headers();self.wfile.write(out)
s=http.server.HTTPServer(('127.0.0.1',0),H)
c=ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER);c.load_cert_chain('server.crt','server.key');c.verify_mode=ssl.CERT_REQUIRED;c.load_verify_locations('ca.crt')
s.socket=c.wrap_socket(s.socket,server_side=True)
print(s.server_address[1],flush=True)
s.serve_forever()";

        /// <summary>
        /// Reading the first output line waits until the server has bound its port. The server
        /// process is killed in finally whether the post returns or throws.
        /// </summary>
        static CURLResponse Post(Pki pki, string p12)
        {
            var info = new ProcessStartInfo("python3", "-c \"" + Server + "\"") { WorkingDirectory = pki.Dir, UseShellExecute = false, RedirectStandardOutput = true };
            using (var server = Process.Start(info))
            using (var client = new CURLClient { Timeout = 10000 })
            {
                try
                {
                    var port = server.StandardOutput.ReadLine();
                    client.AddHeader("Content-Type", "application/soap+xml");
                    client.AddCertificate(new Certificate { CertificatePath = pki.PathOf(p12), Password = "1234" });
                    // The body holds a non-ASCII city name, which must come back unchanged in the
                    // echo.
                    return client.PostInsecure("https://127.0.0.1:" + port + "/", "<xMun>São Paulo</xMun>");
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void PostsWithA1ClientCertificateAndReadsTheAnswer()
        {
            using (var pki = new Pki())
            using (var response = Post(pki, "client.p12"))
            {
                Assert.Equal(CURLCode.CURLE_OK, response.Code);
                Assert.Equal(200, (int)response.HttpStatusCode);
                // The echo starts with client, the CN of the certificate that was sent, which
                // shows the server received the certificate.
                Assert.Equal("client got <xMun>São Paulo</xMun>", response.Response);
            }
        }

        [Fact]
        public void ServerRefusingTheCertificateGivesTheCURLError()
        {
            using (var pki = new Pki())
            using (var response = Post(pki, "stranger.p12"))
            {
                // the handshake fails on send or on read (CURLE_SEND_ERROR 55 / CURLE_RECV_ERROR 56): no answer
                Assert.Contains((int)response.Code, new[] { 55, 56 });
                // No HTTP reply arrives, so the status stays at 0.
                Assert.Equal(0, (int)response.HttpStatusCode);
            }
        }
    }

    public class PKCS11CertificatesTests
    {
        /// <summary>
        /// A fixed path to the SoftHSM module, used by pkcs11-tool and by PKCS11Certificates.
        /// </summary>
        const string SoftHsm = "/usr/lib/softhsm/libsofthsm2.so";

        [Fact]
        public void ListsTheTokenCertificatesAndFetchesOneByURI()
        {
            using (var pki = new Pki())
            {
                var conf = pki.PathOf("softhsm2.conf");
                Directory.CreateDirectory(pki.PathOf("tokens"));
                // The token directory and the config both live in the temp folder, so they are
                // removed with it.
                File.WriteAllText(conf, "directories.tokendir = " + pki.PathOf("tokens") + "\nobjectstore.backend = file\n");
                // Initialises a token labelled test in the first free slot, with user PIN and SO
                // PIN both 1234.
                pki.Run("softhsm2-util", "--init-token --free --label test --pin 1234 --so-pin 1234", conf);
                pki.Run("softhsm2-util", "--import client.pk8 --token test --label client --id 01 --pin 1234", conf);
                // The certificate gets id 01 and label client, the same as the imported key, so
                // the URIs below can pair them.
                pki.Run("pkcs11-tool", $"--module {SoftHsm} --token-label test --login --pin 1234 --write-object client.der --type cert --id 01 --label client", conf);
                // Run sets the config only for the tools it starts, and the library loaded into
                // this process also needs it.
                Environment.SetEnvironmentVariable("SOFTHSM2_CONF", conf);

                var listed = PKCS11Certificates.ListCertificates(SoftHsm);
                // Token labels in PKCS#11 are fixed-width and padded with spaces, hence the Trim.
                Assert.Contains(listed, c => c.X509Certificate.Subject == "CN=client" && c.Token.Label.Trim() == "test");

                // The certificate URI names the token and id and carries the PIN as pin-value; the
                // private key URI matches the same id.
                var certificate = PKCS11Certificates.GetPKCS11CertificateFromURI(SoftHsm,
                    "pkcs11:token=test;id=%01;type=cert?pin-value=1234", "pkcs11:token=test;id=%01;type=private");
                Assert.Equal("CN=client", certificate.X509Certificate.Subject);
                Assert.True(certificate.HasPrivateKey);
                var hash = SHA256.Create().ComputeHash(new byte[] { 1, 2, 3 });
                var signature = certificate.RSAPrivateKey.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // Signing a SHA-256 hash with the token key and verifying it with the
                // certificate's public key shows that the two belong together.
                Assert.True(certificate.X509Certificate.GetRSAPublicKey().VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                // Without the token name and the PIN in the URIs, the lookup returns null instead
                // of throwing.
                Assert.Null(PKCS11Certificates.GetPKCS11CertificateFromURI(SoftHsm, "pkcs11:id=%01;type=cert", "pkcs11:id=%01;type=private"));
            }
        }
    }
}
