/*
 * Loads provider definitions from SoapClient/config/providers.json under the executable folder. It
 * picks a provider by invoice model plus state or city, or by name for NFS-e issuer registration.
 * The chosen provider's config then drives the rest: its Handlebars template renders the body, its
 * pattern tells Sign which elements to sign and where to put the signatures, and its xsd validates
 * the body. Request and ProcessResult hand everything to the injected SOAP client unchanged.
 * Nothing is cached, so the JSON is read again on each lookup.
 */
using Newtonsoft.Json;
using RalsaZo.Interfaces.Logging;
using RalsaZo.Interfaces.Security.Certificates;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Interfaces.Business;
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Net;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;

namespace RalsaZo.InvoiceIssuer.Business
{
    /// <summary>
    /// Finds the provider of a document in SoapClient/config/providers.json, renders its body from
    /// the provider's template, signs and checks it, and sends it through the SOAP client.
    /// </summary>
    public class ProviderService : IProviderService
    {
        /// <summary>
        /// This client receives Request and ProcessResult unchanged; the class does no transport of
        /// its own.
        /// </summary>
        private readonly ISoapClient _soapClient;

        public ProviderService(ISoapClient soapClient)
        {
            _soapClient = soapClient;
        }

        /// <summary>
        /// Renders SoapClient/{config.template} with the document as "data". Line breaks between
        /// tags are dropped, and all of them with removeLineBreaks.
        /// </summary>
        public string GenerateBody(RequestInfoFennovio requestInfoFennovio, Provider provider, object obj, ICertificate certificate = null, string userToken = "", bool applyTaxConsumption = false)
        {
            // Both checks run before any file is read, so a missing provider or template fails
            // with these messages rather than with a file error.
            AssertionConcern.AssertArgumentNotNull(provider?.config, "Provider é obrigatório");
            AssertionConcern.AssertArgumentNotNullEmpty(provider.config.template, "Template para gerar o xml é obrigatório");

            // certificate and requestInfoFennovio are not bound here; the template sees only data,
            // userToken and applyTaxConsumption.
            var body = new Compiler()
                .AddKey("data", obj)
                .AddKey("userToken", userToken)
                .AddKey("applyTaxConsumption", applyTaxConsumption)
                .CompileXml($@"{IOTools.GetExecutableFolderPath()}/SoapClient/{provider.config.template}");

            // '<a>\n  <b>' becomes '<a><b>'. Whitespace inside text nodes is kept, and only the
            // leading and trailing whitespace of the whole body is trimmed.
            body = Regex.Replace(body, @">\s+<", "><").Trim();
            // This runs only when the provider has a pattern and that pattern sets
            // removeLineBreaks.
            if (provider.config.pattern != null && provider.config.pattern.removeLineBreaks)
            {
                body = body.RemovePageBreak(string.Empty);
            }
            return body;
        }

        /// <summary>
        /// The provider of the model, state and city in config, with the environment entry of
        /// config.method and the DANFE template of config.templateType.
        /// </summary>
        public async Task<Provider> GetProviderAsync(RequestInfoFennovio requestInfoFennovio, Config config)
        {
            AssertionConcern.AssertArgumentNotNull(config, "Configuração é obrigatória");

            // The state enum is passed as its integer value, which is compared with
            // location.state.
            var provider = await GetProviderAsync(requestInfoFennovio, config.model, (int)config.state, config.city);
            // The environment is set on the returned provider, a fresh object deserialized from
            // the JSON, so it stays with this instance only.
            await provider.SetEnvironmentAsync(config.environment, config.method);
            provider.setDanfeTemplate(config.templateType);
            return provider;
        }

        public async Task<Provider> GetNFseRegiterProviderAsync(RequestInfoFennovio requestInfoFennovio, EnumEnvironment environment)
        {
            // The registration provider is found by name, equal to the enum member's name, and not
            // by model or location; the first active one in file order wins.
            var provider = GetProviderCollection(requestInfoFennovio).FirstOrDefault(x => x.active && x.name == EnumMethodRequest.RegisterNFSe.ToString());
            if (provider == null)
            {
                throw new ProviderNotSupportedException("Provider indisponível para o cadastro de emissores de NFS-e.");
            }
            await provider.SetEnvironmentAsync(environment, EnumMethodRequest.RegisterNFSe);
            return provider;
        }

        /// <summary>
        /// An NFS-e provider is found by the city (location.city or nfseProviders codes), any
        /// other model by the state.
        /// </summary>
        public Task<Provider> GetProviderAsync(RequestInfoFennovio requestInfoFennovio, EnumInvoiceModel model, int? stateCode, int? cityCode)
        {
            // Providers are matched on the enum's description text, not on its name or number.
            var modelCode = model.GetDescription();
            var providers = GetProviderCollection(requestInfoFennovio).Where(x => x.active && x.model == modelCode);

            // For NFS-e, a provider matches on its own location.city or on any nfseProviders entry
            // whose Codes list the city; a null cityCode is looked up as 0. Other models match on
            // location.state. The first match in file order is used.
            var provider = model == EnumInvoiceModel.NFSe
                ? providers.FirstOrDefault(x => (x.location != null && x.location.city == cityCode)
                                                || (x.nfseProviders != null && x.nfseProviders.Any(p => p.Codes != null && p.Codes.Contains(cityCode ?? 0))))
                : providers.FirstOrDefault(x => x.location != null && x.location.state == stateCode);

            if (provider == null)
            {
                throw new ProviderNotSupportedException($"Provider indisponível: nenhum provedor do modelo {modelCode} para o estado {stateCode} e a cidade {cityCode}.");
            }
            // The lookup itself is synchronous; the Task only fits the async signature.
            return Task.FromResult(provider);
        }

        public List<Provider> GetProviderCollection(RequestInfoFennovio requestInfoFennovio)
        {
            // The file is read on every call, so edits show up without a restart and each caller
            // gets its own Provider objects.
            string path = $@"{IOTools.GetExecutableFolderPath()}/SoapClient/config/providers.json";
            if (!System.IO.File.Exists(path))
            {
                throw new InvalidOperationException("Erro no método GetProviderCollection -- Arquivo não encontrado -- " + path);
            }
            return JsonConvert.DeserializeObject<List<Provider>>(System.IO.File.ReadAllText(path));
        }

        public ResponseInvoice Request(RequestInfoFennovio requestInfoFennovio, Provider provider, string body, string bodyCompressed, ICertificate certificate, HttpClients? httpClient)
        {
            return _soapClient.Request(requestInfoFennovio, provider, body, bodyCompressed, certificate, httpClient);
        }

        public ResponseInvoice ProcessResult(RequestInfoFennovio requestInfoFennovio, Provider provider, string body, XmlDocument documentRequest, ICertificate certificate, string response)
        {
            return _soapClient.ProcessResult(requestInfoFennovio, provider, body, documentRequest, certificate, response);
        }

        /// <summary>
        /// Checks the body against SoapClient/{config.xsd} when the provider names one; every
        /// schema error is listed in the FiscalValidationException.
        /// </summary>
        public void SchemaValidation(RequestInfoFennovio requestInfoFennovio, Provider provider, string body)
        {
            if (string.IsNullOrEmpty(provider?.config?.xsd))
                return;

            // A DOCTYPE makes the reader throw instead of being reported as a schema error.
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            settings.Schemas.Add(null, $@"{IOTools.GetExecutableFolderPath()}/SoapClient/{provider.config.xsd}");
            var errors = new List<string>();
            // With a handler attached, validation problems are collected instead of the reader
            // throwing at the first one. Malformed XML still throws XmlException from Read.
            settings.ValidationEventHandler += (sender, args) => errors.Add(args.Message);

            using (var reader = XmlReader.Create(new StringReader(body), settings))
            {
                // Reading to the end is what drives validation across the whole body.
                while (reader.Read()) { }
            }

            if (errors.Count > 0)
            {
                throw new FiscalValidationException("Erro de validação do schema: " + string.Join("; ", errors));
            }
        }

        /// <summary>
        /// Enveloped XML signature (C14N, RSA-SHA1, or RSA-SHA256 when signMethod says so) of each
        /// pattern.nodeNameSign element, referenced by its pattern.attributeSign (Id) and placed
        /// after it (inside it for the root, signed whole), or inside pattern.outerNodeNameSign when set. With no node to sign the body
        /// comes back unchanged.
        /// </summary>
        public string Sign(Provider provider, string body, ICertificate certificate)
        {
            var pattern = provider?.config?.pattern;
            // Returning before the certificate checks lets providers that need no signature be
            // used without a certificate.
            if (pattern == null || string.IsNullOrEmpty(pattern.nodeNameSign))
                return body;

            AssertionConcern.AssertArgumentNotNull(certificate, "Certificado digital é obrigatório para assinar o documento fiscal");
            AssertionConcern.AssertArgumentTrue(certificate.HasPrivateKey, "O certificado digital não possui chave privada");

            // Whitespace is preserved so that the digests cover the text exactly as it is
            // serialized back out.
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.LoadXml(body);

            // Any signMethod containing '256', for example 'RSA-SHA256', picks SHA-256 for both
            // the signature and the digest; empty or other text keeps SHA-1.
            bool sha256 = !string.IsNullOrEmpty(pattern.signMethod) && pattern.signMethod.IndexOf("256", StringComparison.Ordinal) >= 0;
            string attribute = string.IsNullOrEmpty(pattern.attributeSign) ? "Id" : pattern.attributeSign;

            // Matching by local-name ignores namespaces and prefixes, and ToList fixes the node
            // set before any signatures are inserted into the document.
            var nodes = document.SelectNodes($"//*[local-name()='{pattern.nodeNameSign}']").Cast<XmlElement>().ToList();
            foreach (var node in nodes)
            {
                // A new SignedXml for each element gives each element its own Signature.
                var signedXml = new SignedXml(document) { SigningKey = certificate.RSAPrivateKey };
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
                signedXml.SignedInfo.SignatureMethod = sha256 ? "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" : SignedXml.XmlDsigRSASHA1Url;

                var id = node.GetAttribute(attribute);
                // An element without the attribute gets the empty reference, which covers the
                // whole document; an Id of 'NFe1' gives '#NFe1'. SignedXml resolves '#' references
                // through attributes named Id, id or ID.
                var reference = new Reference(string.IsNullOrEmpty(id) ? string.Empty : "#" + id)
                {
                    DigestMethod = sha256 ? "http://www.w3.org/2001/04/xmlenc#sha256" : SignedXml.XmlDsigSHA1Url
                };
                // The enveloped transform leaves the Signature out of the digest, so placing it
                // inside the signed root does not change what was signed.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());
                signedXml.AddReference(reference);

                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificate.X509Certificate));
                signedXml.KeyInfo = keyInfo;
                // This must run after the reference and KeyInfo are set; GetXml then returns the
                // finished Signature.
                signedXml.ComputeSignature();

                // The Signature element belongs to a different XmlDocument, so it is imported
                // before insertion.
                var signature = document.ImportNode(signedXml.GetXml(), true);
                XmlNode target = node.ParentNode;
                if (!string.IsNullOrEmpty(pattern.outerNodeNameSign))
                {
                    target = document.SelectSingleNode($"//*[local-name()='{pattern.outerNodeNameSign}']") ?? target;
                }
                // For the root, the Signature is appended inside it. When the target is still the
                // parent, the Signature goes right after the element as a sibling. When an outer
                // element was found, the Signature is appended as its last child. If
                // outerNodeNameSign matches nothing, the parent is used.
                if (node == document.DocumentElement)
                    node.AppendChild(signature);
                else if (target == node.ParentNode)
                    target.InsertAfter(signature, node);
                else
                    target.AppendChild(signature);
            }

            // Only a declaration that is the very first child is removed.
            if (!pattern.includeXmlDeclaration && document.FirstChild is XmlDeclaration)
            {
                document.RemoveChild(document.FirstChild);
            }
            return document.OuterXml;
        }

        /// <summary>
        /// GZip of the UTF-8 text, in Base64.
        /// </summary>
        public string CompressString(string input)
        {
            // A null input is compressed as the empty string.
            var bytes = Encoding.UTF8.GetBytes(input ?? string.Empty);
            using (var output = new MemoryStream())
            {
                // Disposing the GZipStream first writes its final block and footer, and
                // MemoryStream.ToArray still works after the stream is closed.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
