/*
 * Wraps Utils.InvoiceIssuer for DANFE preview and status inquiry, built with the company's NF-e
 * certificate, the install token and the user token for the invoice's model. It also stores copies
 * of an invoice on S3 under the install's ClientId and the invoice's Danfe key. The upload helpers
 * return tasks started with Task.Run, so the caller sees completion or errors only by awaiting or
 * observing them.
 */
using System.Threading.Tasks;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;

namespace RalsaZo.Business.Fiscal
{
    /// <summary>
    /// Status inquiry, DANFE preview and the S3 copies of an invoice: the XMLs under "{key}.xml" and
    /// "{key}-{type}.xml" (the names GetInvoiceXmlsZipFileS3 reads back), the DANFE as
    /// "{key}.pdf" (the address AmazonHelper.GetDanfeUrl gives) and "{key}.html".
    /// </summary>
    public partial class InvoiceIssuerBusiness
    {
        public ResponseInvoiceIssuer GetHtmlPreviewInvoiceIssuer(Invoice invoice, InvoiceGenerationModeEnum generationMode = InvoiceGenerationModeEnum.Preview)
        {
            var company = GetCompany();
            // The preview passes invoice.InHomologation to the issuer, while the inquiry below
            // does not pass it.
            return new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger, invoice.InHomologation).GenerateDanfe(invoice, generationMode);
        }

        /// <summary>
        /// Asks the issuer for the invoice's status and records the answer, as the send does
        /// after sending.
        /// </summary>
        public ResponseInvoiceIssuer InquireInvoiceIssuer(Invoice invoice, ApplicationEnum application = ApplicationEnum.RalsaZo)
        {
            var company = GetCompany();
            var response = new Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken((InvoiceModelEnum)invoice.InvoiceModel), logger).Inquire(invoice);

            // The number and tax message are updated only on success, while the inquiry status is
            // saved in both cases.
            if (response.success)
            {
                UpdateInvoiceNumber(invoice, response.invoiceNumber);
                UpdateAdditionalInformationTax(invoice, response.taxMessage);
            }
            SaveInquireStatus(invoice, invoice.QRCode, response, application, true);

            return response;
        }

        private string GetDanfeUrl(Invoice invoice, string danfe)
        {
            // The URL is built from ClientId and invoice.Danfe.
            return AmazonHelper.GetDanfeUrl(installAttributes.ClientId, invoice.Danfe);
        }

        public byte[] DownloadXmlS3(string fileName)
        {
            return AmazonHelper.DownloadByteArray(AmazonHelper.S3Places.XmlInvoice, installAttributes.ClientId, fileName, logger);
        }

        private Task UploadXmlToS3(Invoice invoice, string xmlType)
        {
            // An empty xmlType gives "{Danfe}.xml" with invoice.Xml. "Cancel" gives
            // "{Danfe}-Cancel.xml" with CancelXml, and any other type gives "{Danfe}-{type}.xml"
            // with invoice.Xml.
            var fileName = string.IsNullOrEmpty(xmlType) ? $"{invoice.Danfe}.xml" : $"{invoice.Danfe}-{xmlType}.xml";
            var xml = xmlType == "Cancel" ? invoice.CancelXml : invoice.Xml;
            return Task.Run(() => AmazonHelper.UploadText(AmazonHelper.S3Places.XmlInvoice, installAttributes.ClientId, fileName, xml, logger));
        }

        private Task UploadXmlPdfToS3(Invoice invoice, string danfe)
        {
            // The PDF is generated inside the task, so generation errors surface on the returned
            // task.
            return Task.Run(() => AmazonHelper.UploadByteArray(AmazonHelper.S3Places.DanfeInvoice, installAttributes.ClientId, $"{invoice.Danfe}.pdf", GenerateXmlPdf(invoice, danfe, GetFileName(invoice)), logger));
        }

        private Task UploadXmlHtmlToS3(Invoice invoice, string danfe)
        {
            // The given danfe HTML text is stored unchanged as "{Danfe}.html".
            return Task.Run(() => AmazonHelper.UploadText(AmazonHelper.S3Places.DanfeInvoice, installAttributes.ClientId, $"{invoice.Danfe}.html", danfe, logger));
        }
    }
}
