// Stub (sefaz-tls): a small certificate authority run through the openssl command, issuing the stand-in services' TLS certificates.
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace SefazTls
{
    public class CertificateAuthority
    {
        public string Folder { get; }
        public string CertificatePath { get { return Path.Combine(Folder, "ca.crt"); } }

        public CertificateAuthority(string folder, string name = "SEFAZ Stub CA")
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            if (!File.Exists(CertificatePath))
                OpenSsl("req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", Path.Combine(folder, "ca.key"), "-out", CertificatePath, "-days", "3650", "-subj", "/CN=" + name);
        }

        /// <summary>
        /// Issues (once) a certificate with its key for the name, signed by this authority, and returns it as a .pfx file
        /// holding the chain; serverAuth for a host name, clientAuth otherwise.
        /// </summary>
        public string Issue(string name, string password = "", int days = 825, bool server = true)
        {
            var file = Path.Combine(Folder, (name + (days < 0 ? ".expired" : "")).Replace(' ', '_').Replace(':', '_'));
            if (File.Exists(file + ".pfx"))
                return file + ".pfx";

            File.WriteAllText(file + ".ext", server ? "subjectAltName=DNS:" + name + "\nextendedKeyUsage=serverAuth\n" : "extendedKeyUsage=clientAuth\n");
            OpenSsl("req", "-new", "-newkey", "rsa:2048", "-nodes", "-keyout", file + ".key", "-out", file + ".csr", "-subj", "/CN=" + name);
            // A negative number of days gives a certificate that has already expired.
            var start = DateTime.UtcNow.AddDays(Math.Min(days, 0) - 1);
            OpenSsl("ca", "-batch", "-config", Config(), "-in", file + ".csr", "-out", file + ".crt", "-extfile", file + ".ext", "-notext",
                    "-startdate", start.ToString("yyyyMMddHHmmss") + "Z", "-enddate", start.AddDays(Math.Abs(days)).ToString("yyyyMMddHHmmss") + "Z");
            OpenSsl("pkcs12", "-export", "-in", file + ".crt", "-inkey", file + ".key", "-certfile", CertificatePath, "-out", file + ".pfx", "-passout", "pass:" + password,
                    "-keypbe", "PBE-SHA1-3DES", "-certpbe", "PBE-SHA1-3DES", "-macalg", "sha1");
            return file + ".pfx";
        }

        string Config()
        {
            var config = Path.Combine(Folder, "ca.cnf");
            if (!File.Exists(config))
            {
                File.WriteAllText(Path.Combine(Folder, "index.txt"), "");
                File.WriteAllText(Path.Combine(Folder, "serial"), DateTime.UtcNow.Ticks.ToString("X16") + "\n");
                File.WriteAllText(config, string.Format("[ca]\ndefault_ca=stub\n[stub]\ndir={0}\ndatabase=$dir/index.txt\nnew_certs_dir=$dir\nserial=$dir/serial\ncertificate=$dir/ca.crt\nprivate_key=$dir/ca.key\n" +
                                                        "default_md=sha256\npolicy=any\nunique_subject=no\n[any]\ncommonName=supplied\n", Folder));
            }
            return config;
        }

        public X509Certificate2 IssueCertificate(string host)
        {
            return new X509Certificate2(Issue(host), "", X509KeyStorageFlags.Exportable);
        }

        static void OpenSsl(params string[] args)
        {
            var info = new ProcessStartInfo("openssl", string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + args[0] + ": " + error);
            }
        }
    }
}
