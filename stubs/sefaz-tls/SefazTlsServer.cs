// Stub (sefaz-tls): stand-in for the tax authority's HTTPS SOAP services; reached as an HTTP proxy (CONNECT host:443), it answers
// each host over TLS with a certificate of its own authority, asks the caller for a client certificate and answers nfeAutorizacaoLote.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SefazTls
{
    public class SefazTlsServer
    {
        static readonly XNamespace nfe = "http://www.portalfiscal.inf.br/nfe";
        readonly CertificateAuthority authority;
        readonly Dictionary<string, X509Certificate2> certificates = new Dictionary<string, X509Certificate2>();
        TcpListener listener;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public SefazTlsServer(CertificateAuthority authority)
        {
            this.authority = authority;
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var connect = ReadHead(stream);
                    var target = connect[0].Split(' ');
                    if (target[0] != "CONNECT")
                    {
                        Write(stream, "HTTP/1.1 405 Method Not Allowed\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                        return;
                    }
                    var host = target[1].Split(':')[0];
                    Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");

                    // The client certificate is accepted whenever one is sent and it has not
                    // expired; its chain and issuer are not checked, whereas the real SEFAZ
                    // services only accept client certificates issued under the ICP-Brasil chain.
                    using (var ssl = new SslStream(stream, false, (sender, certificate, chain, errors) => certificate != null && new X509Certificate2(certificate).NotAfter > DateTime.Now))
                    {
                        ssl.AuthenticateAsServer(Certificate(host), true, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                        var head = ReadHead(ssl);
                        var headers = head.Skip(1).Select(h => h.Split(new[] { ':' }, 2)).ToDictionary(h => h[0].Trim().ToLowerInvariant(), h => h[1].Trim());
                        if (!head[0].StartsWith("POST "))
                        {
                            Write(ssl, "HTTP/1.1 405 Method Not Allowed\r\nAllow: POST\r\nConnection: close\r\nContent-Length: 0\r\n\r\n");
                            return;
                        }
                        if (headers.TryGetValue("expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                            Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n");
                        var body = new byte[int.Parse(headers["content-length"])];
                        for (int read = 0; read < body.Length;)
                            read += ssl.Read(body, read, body.Length - read);

                        string contentType;
                        var answer = Encoding.UTF8.GetBytes(Answer(XDocument.Load(new MemoryStream(body)), Action(headers), out contentType));
                        Write(ssl, string.Format("HTTP/1.1 200 OK\r\nContent-Type: {0}; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", contentType, answer.Length));
                        ssl.Write(answer, 0, answer.Length);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("sefaz-tls: {0}", ex.GetBaseException().Message);
                }
            }
        }

        X509Certificate2 Certificate(string host)
        {
            lock (certificates)
            {
                if (!certificates.ContainsKey(host))
                    certificates[host] = authority.IssueCertificate(host);
                return certificates[host];
            }
        }

        /// <summary>
        /// The SOAP action: the action parameter of a SOAP 1.2 content type, or the SOAPAction header of SOAP 1.1.
        /// </summary>
        static string Action(Dictionary<string, string> headers)
        {
            string action;
            if (!headers.TryGetValue("soapaction", out action))
                action = headers["content-type"].Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("action=")) ?? "";
            return action.Replace("action=", "").Trim('"');
        }

        /// <summary>
        /// Answers nfeAutorizacaoLote in the request's SOAP version, the result named after the service of the action (3.10 or 4.00)
        /// and written in the namespace the caller wrote its message in: a lot (enviNFe) is received with cStat 103 and a receipt
        /// number, anything else is refused with cStat 215 (schema failure).
        /// </summary>
        static string Answer(XDocument request, string action, out string contentType)
        {
            var envelope = request.Root.Name.Namespace;
            contentType = envelope == "http://www.w3.org/2003/05/soap-envelope" ? "application/soap+xml" : "text/xml";
            var message = request.Root.Element(envelope + "Body").Elements().First();
            var service = message.Name.Namespace;
            var header = request.Root.Element(envelope + "Header")?.Elements().FirstOrDefault(e => e.Name.LocalName == "nfeCabecMsg");
            if (!action.EndsWith("/nfeAutorizacaoLote") || message.Name.LocalName != "nfeDadosMsg")
                return new XDocument(new XElement(envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", envelope), new XElement(envelope + "Body", new XElement(envelope + "Fault",
                    new XElement(envelope + "Code", new XElement(envelope + "Value", "soap:Sender")),
                    new XElement(envelope + "Reason", new XElement(envelope + "Text", "Operação não suportada: " + action)))))).ToString(SaveOptions.DisableFormatting);

            var lot = message.Elements().FirstOrDefault();
            var ide = lot?.Descendants(nfe + "ide").FirstOrDefault();
            var uf = (string)header?.Elements().FirstOrDefault(e => e.Name.LocalName == "cUF") ?? (string)ide?.Element(nfe + "cUF");
            // Any enviNFe lot is received with cStat 103 without checking its schema or its
            // signatures, where the real service validates both and rejects the lot when either
            // fails.
            var received = lot != null && lot.Name == nfe + "enviNFe";
            var result = new XElement(nfe + "retEnviNFe", new XAttribute("versao", (string)lot?.Attribute("versao") ?? (string)header?.Elements().FirstOrDefault(e => e.Name.LocalName == "versaoDados") ?? "4.00"),
                new XElement(nfe + "tpAmb", (string)ide?.Element(nfe + "tpAmb") ?? "1"),
                new XElement(nfe + "verAplic", "SEFAZ-TLS-STUB"),
                new XElement(nfe + "cStat", received ? "103" : "215"),
                new XElement(nfe + "xMotivo", received ? "Lote recebido com sucesso" : "Rejeição: Falha no schema XML"),
                new XElement(nfe + "cUF", uf),
                new XElement(nfe + "dhRecbto", DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")),
                received ? new XElement(nfe + "infRec", new XElement(nfe + "nRec", (uf ?? "00") + DateTime.Now.ToString("yyMMddHHmmssfff").Substring(0, 13)), new XElement(nfe + "tMed", "1")) : null);

            var version4 = action.Contains("NFeAutorizacao4/");
            return new XDocument(new XElement(envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", envelope),
                version4 || header == null ? null : new XElement(envelope + "Header", new XElement(header.Name, header.Elements())),
                new XElement(envelope + "Body", new XElement(service + (version4 ? "nfeResultMsg" : "nfeAutorizacaoLoteResult"), result)))).ToString(SaveOptions.DisableFormatting);
        }

        static List<string> ReadHead(Stream stream)
        {
            var bytes = new List<byte>();
            while (bytes.Count < 4 || bytes[bytes.Count - 1] != '\n' || bytes[bytes.Count - 3] != '\n')
            {
                var b = stream.ReadByte();
                if (b < 0)
                    throw new EndOfStreamException();
                bytes.Add((byte)b);
            }
            return Encoding.ASCII.GetString(bytes.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
