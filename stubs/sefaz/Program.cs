// Stand-in for the tax authority's (SEFAZ) NF-e/NFC-e SOAP services, run on this machine: mono SefazStub.exe [prefix]
using System;

namespace SefazStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : SefazServer.DefaultPrefix;
            using (var server = new SefazServer(prefix))
            {
                server.Start();
                Console.WriteLine("SEFAZ stub listening on " + prefix + " (Enter stops it)");
                Console.ReadLine();
            }
        }
    }
}
