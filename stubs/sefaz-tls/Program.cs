// Stub (sefaz-tls): runs the tax authority's stand-in: SefazTls.exe [port, default 8443] [folder of its authority, default /tmp/sefaz-tls].
using System;
using System.IO;
using System.Threading;

namespace SefazTls
{
    static class Program
    {
        static void Main(string[] args)
        {
            var authority = new CertificateAuthority(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "sefaz-tls"));
            var server = new SefazTlsServer(authority);
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 8443);
            Console.WriteLine("sefaz-tls: proxy http://127.0.0.1:{0} -- authority {1}", server.Port, authority.CertificatePath);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
