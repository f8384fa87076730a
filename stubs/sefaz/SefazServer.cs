// Stand-in for the SEFAZ NF-e 4.00 web services and São Paulo's NFS-e service: checks the XML signatures and answers authorization, receipt and status inquiry, events (cancel, correction), number voiding and RPS sending with protocols built from the request.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;

namespace SefazStub
{
    public sealed class SefazServer : IDisposable
    {
        public const string DefaultPrefix = "http://localhost:18091/ws/";
        private const string NFe = "http://www.portalfiscal.inf.br/nfe";

        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Authorization> authorizations = new ConcurrentDictionary<string, Authorization>();
        private readonly ConcurrentDictionary<string, List<string>> receipts = new ConcurrentDictionary<string, List<string>>();
        private long sequence;

        private class Authorization
        {
            public string Key, Protocol, Digest, Environment, Received;
            public bool Canceled;
            public string CancelEvent;
        }

        public SefazServer(string prefix = DefaultPrefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string answer;
            int status = 200;
            try
            {
                string request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = reader.ReadToEnd();
                answer = Answer(request);
            }
            catch (XmlException ex)
            {
                status = 400;
                answer = Envelope(string.Empty, $"<soap12:Fault xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Reason><soap12:Text>{Escape(ex.Message)}</soap12:Text></soap12:Reason></soap12:Fault>", false);
            }
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>
        /// The SOAP reply to a request envelope: the service is told by the message's root element.
        /// </summary>
        public string Answer(string envelope)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(envelope);
            var dados = document.SelectSingleNode("//*[local-name()='Body']/*") as XmlElement;
            if (dados?.LocalName == "EnvioRPSRequest")
                return CityEnvelope(SendRps(dados.SelectSingleNode("*[local-name()='MensagemXML']").InnerText));
            var message = dados?.FirstChild as XmlElement ?? throw new XmlException("Envelope sem mensagem");
            var service = dados.NamespaceURI;

            string reply;
            switch (message.LocalName)
            {
                case "enviNFe": reply = Authorize(message); break;
                case "consReciNFe": reply = Receipt(message); break;
                case "consSitNFe": reply = Situation(message); break;
                case "envEvento": reply = Events(message); break;
                case "inutNFe": reply = Void(message); break;
                default: throw new XmlException("Serviço desconhecido: " + message.LocalName);
            }
            return Envelope(service, reply, true);
        }

        private string Authorize(XmlElement enviNFe)
        {
            var signatureError = CheckSignatures(enviNFe, "infNFe");
            var idLote = Text(enviNFe, "idLote");
            var environment = Text(enviNFe, "tpAmb");
            if (signatureError != null)
                return $"<retEnviNFe xmlns=\"{NFe}\" versao=\"4.00\"><tpAmb>{environment}</tpAmb><verAplic>STUB</verAplic>{signatureError}<cUF>{Text(enviNFe, "cUF")}</cUF><dhRecbto>{Now()}</dhRecbto></retEnviNFe>";

            var keys = new List<string>();
            foreach (XmlElement infNFe in enviNFe.SelectNodes(".//*[local-name()='infNFe']"))
            {
                var key = infNFe.GetAttribute("Id").Replace("NFe", string.Empty);
                var signature = infNFe.ParentNode.SelectSingleNode("*[local-name()='Signature']");
                // A key that is already on file is simply replaced by the new authorization here,
                // whereas the real service rejects a repeated NF-e with cStat 204 (duplicity).
                authorizations[key] = new Authorization
                {
                    Key = key,
                    Environment = Text(infNFe, "tpAmb"),
                    Digest = signature?.SelectSingleNode(".//*[local-name()='DigestValue']")?.InnerText,
                    Protocol = NewProtocol(key.Substring(0, 2)),
                    Received = Now(),
                };
                keys.Add(key);
            }

            var sync = Text(enviNFe, "indSinc") == "1";
            var head = $"<tpAmb>{environment}</tpAmb><verAplic>STUB</verAplic>";
            if (sync)
                return $"<retEnviNFe xmlns=\"{NFe}\" versao=\"4.00\">{head}<cStat>104</cStat><xMotivo>Lote processado</xMotivo><cUF>{keys.FirstOrDefault()?.Substring(0, 2)}</cUF><dhRecbto>{Now()}</dhRecbto>{string.Concat(keys.Select(Protocol))}</retEnviNFe>";

            var receipt = NewProtocol(keys.FirstOrDefault()?.Substring(0, 2) ?? "00");
            receipts[receipt] = keys;
            return $"<retEnviNFe xmlns=\"{NFe}\" versao=\"4.00\">{head}<cStat>103</cStat><xMotivo>Lote recebido com sucesso</xMotivo><cUF>{keys.FirstOrDefault()?.Substring(0, 2)}</cUF><dhRecbto>{Now()}</dhRecbto><infRec><nRec>{receipt}</nRec><tMed>1</tMed></infRec><idLote>{idLote}</idLote></retEnviNFe>";
        }

        private string Receipt(XmlElement consReciNFe)
        {
            var receipt = Text(consReciNFe, "nRec");
            var head = $"<tpAmb>{Text(consReciNFe, "tpAmb")}</tpAmb><verAplic>STUB</verAplic><nRec>{receipt}</nRec>";
            // A known receipt always answers 104 with every protocol of the lot at once, while the
            // real service can answer 105 when the lot is still being processed.
            if (!receipts.TryGetValue(receipt, out var keys))
                return $"<retConsReciNFe xmlns=\"{NFe}\" versao=\"4.00\">{head}<cStat>106</cStat><xMotivo>Lote não localizado</xMotivo></retConsReciNFe>";
            return $"<retConsReciNFe xmlns=\"{NFe}\" versao=\"4.00\">{head}<cStat>104</cStat><xMotivo>Lote processado</xMotivo><dhRecbto>{Now()}</dhRecbto>{string.Concat(keys.Select(Protocol))}</retConsReciNFe>";
        }

        private string Situation(XmlElement consSitNFe)
        {
            var key = Text(consSitNFe, "chNFe");
            var head = $"<tpAmb>{Text(consSitNFe, "tpAmb")}</tpAmb><verAplic>STUB</verAplic>";
            if (!authorizations.TryGetValue(key, out var authorization))
                return $"<retConsSitNFe xmlns=\"{NFe}\" versao=\"4.00\">{head}<cStat>217</cStat><xMotivo>Rejeição: NF-e não consta na base de dados da SEFAZ</xMotivo><chNFe>{key}</chNFe></retConsSitNFe>";
            var status = authorization.Canceled ? "<cStat>101</cStat><xMotivo>Cancelamento de NF-e homologado</xMotivo>" : "<cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo>";
            var cancel = authorization.Canceled ? $"<procEventoNFe versao=\"1.00\">{authorization.CancelEvent}</procEventoNFe>" : string.Empty;
            return $"<retConsSitNFe xmlns=\"{NFe}\" versao=\"4.00\">{head}{status}<cUF>{key.Substring(0, 2)}</cUF><dhRecbto>{Now()}</dhRecbto><chNFe>{key}</chNFe>{Protocol(key)}{cancel}</retConsSitNFe>";
        }

        private string Events(XmlElement envEvento)
        {
            var signatureError = CheckSignatures(envEvento, "infEvento");
            var head = $"<idLote>{Text(envEvento, "idLote")}</idLote><tpAmb>{Text(envEvento, "tpAmb")}</tpAmb><verAplic>STUB</verAplic><cOrgao>{Text(envEvento, "cOrgao")}</cOrgao>";
            if (signatureError != null)
                return $"<retEnvEvento xmlns=\"{NFe}\" versao=\"1.00\">{head}{signatureError}</retEnvEvento>";

            var results = new StringBuilder();
            foreach (XmlElement infEvento in envEvento.SelectNodes(".//*[local-name()='infEvento']"))
            {
                var key = Text(infEvento, "chNFe");
                var type = Text(infEvento, "tpEvento");
                string status;
                string protocol = null;
                if (!authorizations.TryGetValue(key, out var authorization))
                    status = "<cStat>217</cStat><xMotivo>Rejeição: NF-e não consta na base de dados da SEFAZ</xMotivo>";
                else if (authorization.Canceled)
                    status = "<cStat>218</cStat><xMotivo>Rejeição: NF-e já está cancelada na base de dados da SEFAZ</xMotivo>";
                else if (type == "110111" && Text(infEvento, "nProt") != authorization.Protocol)
                    status = "<cStat>222</cStat><xMotivo>Rejeição: Protocolo de Autorização de Uso difere do cadastrado</xMotivo>";
                else if (type != "110111" && type != "110110")
                    status = "<cStat>490</cStat><xMotivo>Rejeição: Tipo do evento não aceito</xMotivo>";
                else
                {
                    protocol = NewProtocol(key.Substring(0, 2));
                    status = "<cStat>135</cStat><xMotivo>Evento registrado e vinculado a NF-e</xMotivo>";
                }
                var retEvento = $"<retEvento versao=\"1.00\"><infEvento><tpAmb>{Text(infEvento, "tpAmb")}</tpAmb><verAplic>STUB</verAplic><cOrgao>{Text(infEvento, "cOrgao")}</cOrgao>{status}<chNFe>{key}</chNFe><tpEvento>{type}</tpEvento><nSeqEvento>{Text(infEvento, "nSeqEvento")}</nSeqEvento><dhRegEvento>{Now()}</dhRegEvento>{(protocol != null ? $"<nProt>{protocol}</nProt>" : string.Empty)}</infEvento></retEvento>";
                if (protocol != null && type == "110111")
                {
                    authorization.Canceled = true;
                    authorization.CancelEvent = retEvento;
                }
                results.Append(retEvento);
            }
            return $"<retEnvEvento xmlns=\"{NFe}\" versao=\"1.00\">{head}<cStat>128</cStat><xMotivo>Lote de Evento Processado</xMotivo>{results}</retEnvEvento>";
        }

        private string Void(XmlElement inutNFe)
        {
            var infInut = (XmlElement)inutNFe.SelectSingleNode("*[local-name()='infInut']");
            var signatureError = CheckSignatures(inutNFe, "infInut");
            var fields = string.Concat(new[] { "tpAmb" }.Select(x => $"<{x}>{Text(infInut, x)}</{x}>")) + "<verAplic>STUB</verAplic>";
            if (signatureError != null)
                return $"<retInutNFe xmlns=\"{NFe}\" versao=\"4.00\"><infInut>{fields}{signatureError}<cUF>{Text(infInut, "cUF")}</cUF></infInut></retInutNFe>";
            var range = string.Concat(new[] { "cUF", "ano", "CNPJ", "mod", "serie", "nNFIni", "nNFFin" }.Select(x => $"<{x}>{Text(infInut, x)}</{x}>"));
            return $"<retInutNFe xmlns=\"{NFe}\" versao=\"4.00\"><infInut Id=\"ID{NewProtocol(Text(infInut, "cUF"))}\">{fields}<cStat>102</cStat><xMotivo>Inutilização de número homologado</xMotivo>{range}<dhRecbto>{Now()}</dhRecbto><nProt>{NewProtocol(Text(infInut, "cUF"))}</nProt></infInut></retInutNFe>";
        }

        /// <summary>
        /// São Paulo's NFS-e (PedidoEnvioRPS, signed whole): the service invoice number and a
        /// verification code for each RPS.
        /// </summary>
        private string SendRps(string pedido)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(pedido);
            var signatureError = CheckSignatures(document.DocumentElement, document.DocumentElement.LocalName);
            const string city = "http://www.prefeitura.sp.gov.br/nfe";
            if (signatureError != null)
                return $"<RetornoEnvioRPS xmlns=\"{city}\"><Cabecalho Versao=\"1\" xmlns=\"\"><Sucesso>false</Sucesso></Cabecalho><Erro xmlns=\"\"><Codigo>1057</Codigo><Descricao>Assinatura difere do calculado.</Descricao></Erro></RetornoEnvioRPS>";
            var keys = new StringBuilder();
            foreach (XmlNode rps in document.SelectNodes("//*[local-name()='RPS']"))
            {
                var number = Interlocked.Increment(ref sequence);
                keys.Append($"<ChaveNFeRPS><ChaveNFe><InscricaoPrestador>{Text(rps, "InscricaoPrestador")}</InscricaoPrestador><NumeroNFe>{number}</NumeroNFe><CodigoVerificacao>{(Text(rps, "NumeroRPS") + number).GetHashCode() & 0xFFFFFFF:X7}</CodigoVerificacao></ChaveNFe>{rps.SelectSingleNode("*[local-name()='ChaveRPS']").OuterXml}</ChaveNFeRPS>");
            }
            return $"<RetornoEnvioRPS xmlns=\"{city}\"><Cabecalho Versao=\"1\" xmlns=\"\"><Sucesso>true</Sucesso></Cabecalho><Alerta xmlns=\"\"></Alerta>{keys}</RetornoEnvioRPS>";
        }

        private static string CityEnvelope(string retorno)
        {
            return $"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body><EnvioRPSResponse xmlns=\"http://www.prefeitura.sp.gov.br/nfe\"><RetornoXML>{Escape(retorno)}</RetornoXML></EnvioRPSResponse></soap12:Body></soap12:Envelope>";
        }

        /// <summary>
        /// Null when every element named signedNode has a valid enveloped signature (RSA with the
        /// certificate in KeyInfo) referencing its Id; otherwise the rejection status.
        /// </summary>
        private static string CheckSignatures(XmlElement message, string signedNode)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(message.OuterXml);
            var signed = document.SelectNodes($"//*[local-name()='{signedNode}']").Cast<XmlElement>().ToList();
            var signatures = document.SelectNodes("//*[local-name()='Signature' and namespace-uri()='http://www.w3.org/2000/09/xmldsig#']").Cast<XmlElement>().ToList();
            if (signed.Count == 0 || signatures.Count < signed.Count)
                return "<cStat>290</cStat><xMotivo>Rejeição: Certificado Assinatura inválido</xMotivo>";

            // Only each signature and the element it references are checked here; the certificate
            // in KeyInfo is not checked for chain, expiry or issuer, which the real service does
            // before accepting a signature.
            foreach (var signature in signatures)
            {
                var signedXml = new SignedXml(document);
                signedXml.LoadXml(signature);
                var referenced = signedXml.SignedInfo.References.Cast<Reference>().Select(x => x.Uri.TrimStart('#'));
                if (!referenced.Any(id => signed.Any(x => x.GetAttribute("Id") == id || (id == "" && x == document.DocumentElement))) || !signedXml.CheckSignature())
                    return "<cStat>297</cStat><xMotivo>Rejeição: Assinatura difere do calculado</xMotivo>";
            }
            return null;
        }

        private string Protocol(string key)
        {
            var authorization = authorizations[key];
            return $"<protNFe versao=\"4.00\"><infProt><tpAmb>{authorization.Environment}</tpAmb><verAplic>STUB</verAplic><chNFe>{key}</chNFe><dhRecbto>{authorization.Received}</dhRecbto><nProt>{authorization.Protocol}</nProt><digVal>{authorization.Digest}</digVal><cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe>";
        }

        /// <summary>
        /// 15 digits: 1, the state code, the year and a 10-digit sequence.
        /// </summary>
        private string NewProtocol(string state)
        {
            return $"1{state}{DateTime.Now:yy}{Interlocked.Increment(ref sequence):0000000000}";
        }

        private static string Text(XmlNode node, string name)
        {
            return node?.SelectSingleNode($".//*[local-name()='{name}']")?.InnerText ?? string.Empty;
        }

        private static string Now()
        {
            return DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        private static string Envelope(string service, string content, bool wrap)
        {
            var body = wrap ? $"<nfeResultMsg xmlns=\"{service}\">{content}</nfeResultMsg>" : content;
            return $"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body>{body}</soap12:Body></soap12:Envelope>";
        }
    }
}
