using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Business.Partners.FitBank
{
    /// <summary>
    /// Signs an XML node (enveloped XML-DSig, RSA-SHA256) with the company's certificate file and password.
    /// </summary>
    public class InvoiceIssuer
    {
        private readonly string certificateFile;
        private readonly string certificatePassword;
        private readonly ILogger logger;

        public InvoiceIssuer(string certificateFile, string certificatePassword, string token, string url, ILogger logger)
        {
            this.certificateFile = certificateFile;
            this.certificatePassword = certificatePassword;
            this.logger = logger;
        }

        public ResponseInvoiceIssuer SignXml(SignXmlRequest request)
        {
            try
            {
                var certificate = new X509Certificate2(request.nameCert ?? certificateFile, request.passwordCert ?? certificatePassword, X509KeyStorageFlags.Exportable);
                var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                document.LoadXml(request.Xml);
                var node = (XmlElement)document.SelectSingleNode($"//*[local-name()='{request.nodeSign}']") ?? document.DocumentElement;

                var signedXml = new SignedXml(document) { SigningKey = certificate.GetRSAPrivateKey() };
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                var id = node.GetAttribute("Id");
                var reference = new Reference(string.IsNullOrEmpty(id) ? string.Empty : "#" + id) { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());
                signedXml.AddReference(reference);
                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificate));
                signedXml.KeyInfo = keyInfo;
                signedXml.ComputeSignature();
                node.AppendChild(document.ImportNode(signedXml.GetXml(), true));

                return new ResponseInvoiceIssuer { success = true, XML = document.OuterXml };
            }
            catch (Exception ex)
            {
                logger?.WriteError(ex, "SignXml", request?.nodeSign);
                return new ResponseInvoiceIssuer { success = false, errors = new List<ResponseInvoiceIssuer.Error> { new ResponseInvoiceIssuer.Error { message = ex.Message } } };
            }
        }
    }
}
