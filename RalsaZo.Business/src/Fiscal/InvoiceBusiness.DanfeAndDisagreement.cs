/*
 * Builds fiscal document access keys and manages disagreement records for referenced CT-e
 * documents. GenerateDANFE makes a 44-digit key from the company CNPJ, the issue month, the model,
 * the series, the number, an emission flag and a code derived from a checksum, then appends a
 * mod-11 check digit. SaveInvoiceDisagreement rejects a new record whose access key is already
 * used, uploads the record's XML to S3 when it has no URL yet, then inserts or updates it and
 * reads it back. The static helpers read the item number, access key and layout version from
 * invoice XML.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.TEF;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        public string GenerateDANFE(int invoiceSerie, int invoiceNumber, InvoiceModelEnum invoiceModel, int ibgeCode, DateTime? issueDate = null, DateTime? contingencyDate = null)
        {
            // The company configuration supplies the issuer CNPJ. Any non-digit characters are
            // stripped and the result is padded to 14 digits.
            var companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);

            // Without an issue date, a fixed default date supplies the yyMM part of the key.
            issueDate = issueDate ?? new DateTime(2021, 6, 1);

            var document = Application.OnlyNumbers(companyConfiguration.Cnpj).ToString();

            var contingency = contingencyDate;

            var modelId = "";
            switch (invoiceModel)
            {
                case InvoiceModelEnum.NFCe:
                    modelId = "65";
                    break;
                case InvoiceModelEnum.CTe:
                    modelId = "57";
                    break;
                default:
                    modelId = "55";
                    break;
            }
            // Only pads to two digits, so a code that is already two digits is used as it is.
            var state = ibgeCode.ToString().PadLeft(2, '0');
            var issueDateString = issueDate.Value.ToString("yyMM");

            var documentString = document.ToString().PadLeft(14, '0');
            var seriesString = invoiceSerie.ToString().PadLeft(3, '0');
            var numberString = invoiceNumber.ToString().PadLeft(9, '0');

            // The contingency date is used only to test whether it was given. Any value switches
            // the emission flag from 1 to 9.
            var emission = "1";
            if (contingency.HasValue)
                emission = "9";

            // The same series and number always give the same code. The CRC32 value is divided by
            // 43, so for a 32-bit checksum the result is at most 99882960 and fits the eight
            // padded digits.
            var randomCode = (System.CRC32.Compute(Encoding.UTF8.GetBytes(string.Concat(invoiceSerie, invoiceNumber))) / 43u).ToString().PadLeft(8, '0');

            // The parts give 2+4+14+2+3+9+1+8 = 43 digits, and the loop below weights each one.
            var code = state + issueDateString + documentString + modelId + seriesString + numberString + emission + randomCode;

            var sum = 0;
            for (int i = 0; i < 43; i++)
            {
                var weight = Parser.ToInt32("4329876543298765432987654329876543298765432"[i]);
                var codeDigit = Parser.ToInt32(code[i]);
                sum += weight * codeDigit;
            }

            // A remainder of 4 gives a check digit of 7. Remainders 0 and 1 would give 11 or 10,
            // which are not single digits, so they map to 0.
            var digit = 11 - sum % 11;

            if (sum % 11 < 2)
                digit = 0;

            return state + issueDateString + documentString + modelId + seriesString + numberString + emission + randomCode + digit;
        }

        /// <summary>
        /// SaveInvoiceDisagreement treats any result above zero as meaning the key is already used.
        /// </summary>
        public int InvoiceDisagreementCheckExits(string accessKey)
        {
            return new InvoiceDataAccess(installAttributes, logger).InvoiceDisagreementCheckExists(accessKey);
        }

        public InvoiceDisagreement GetInvoiceDisagreement(int invoiceDisagreementCteID)
        {
            return new InvoiceDataAccess(installAttributes, logger).InvoiceDisagreementGet(invoiceDisagreementCteID);
        }

        public InvoiceDisagreement SaveInvoiceDisagreement(InvoiceDisagreement invoiceDisagreement)
        {
            // The duplicate check runs only for new records, so an update may keep its own key.
            if (invoiceDisagreement.InvoiceDisagreementID == 0 && InvoiceDisagreementCheckExits(invoiceDisagreement.AccessKey) > 0)
                throw new Exception("A CHAVE DE ACESSO DA CT-E REFERENCIADA informada já foi utilizada em outro desacordo de CT-e");

            if (!String.IsNullOrEmpty(invoiceDisagreement.Xml))
            {
                // The timestamp, to milliseconds, is followed by a dashless lowercase GUID, which
                // keeps names from colliding.
                var fileName = string.Format("{0}_{1}_InvoiceDisagreement", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"), Guid.NewGuid().ToString().ToLower().Replace("-", ""));

                try
                {
                    // An existing URL is kept and nothing is uploaded again.
                    if (string.IsNullOrEmpty(invoiceDisagreement.XmlUrl))
                        invoiceDisagreement.XmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.Xml, installAttributes.ClientId, fileName, invoiceDisagreement.Xml, null);
                }
                catch (Exception exp)
                {
                    var exceptionMessage = String.Format(@"Invoice S3 Error -- Erro ao gravar Xml InvoiceDisagreement no S3 -- {0}", exp.Message);
                    // An upload failure is logged and swallowed. The save still goes ahead, with
                    // XmlUrl left empty.
                    logger.WriteError(exp, exceptionMessage, null, MethodBase.GetCurrentMethod(), null);
                }
            }

            if (invoiceDisagreement.InvoiceDisagreementID == 0)
                new InvoiceDataAccess(installAttributes, logger).InvoiceDisagreementInsert(invoiceDisagreement);
            else
                new InvoiceDataAccess(installAttributes, logger).InvoiceDisagreementUpdate(invoiceDisagreement);

            // After an insert, this finds the new row only if the insert has set
            // InvoiceDisagreementID on the object.
            return GetInvoiceDisagreement(invoiceDisagreement.InvoiceDisagreementID);
        }

        public void SaveInvoiceDisagreementControl(InvoiceDisagreementControl invoiceDisagreementControl)
        {
            new InvoiceDataAccess(installAttributes, logger).InvoiceDisagreementControlInsert(invoiceDisagreementControl);
        }

        public PagedList<InvoiceDisagreement> InvoiceDisagreementPagedList(int page, int pageSize, string searchTerm, int? InvoiceNumberFrom, int? InvoiceNumberTo, DateTime? IssueDateFrom, DateTime? IssueDateTo, int? Status)
        {
            return new InvoiceDataAccess(installAttributes, logger).InvoiceDisagreementPagedList(page, pageSize, searchTerm, InvoiceNumberFrom, InvoiceNumberTo, IssueDateFrom, IssueDateTo, Status);
        }

        public void ChangeInvoiceModelNfceForCfe()
        {
            new InvoiceDataAccess(installAttributes, logger).ChangeInvoiceModelNfceForCfe();
        }

        internal static int GetItemNumber(XElement det)
        {
            if (det == null)
                return 0;

            // An empty nItem gives 0. Other text must parse as an integer, or Convert throws.
            if (det.Attribute("nItem").Value == "")
                return 0;

            return Convert.ToInt32(det.Attribute("nItem").Value);
        }

        internal static string GetAccessKey(XDocument doc)
        {
            // Matches on the local name only, so the element is found with or without the XML
            // namespace.
            var infNFe = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe");
            var access_key = infNFe == null ? "" : infNFe.Attribute("Id").Value;

            // For example, an Id of "NFe" followed by 44 digits yields just the digits. A document
            // without infNFe yields an empty string.
            return access_key.Replace("NFe", "");
        }

        internal static double GetXmlVersion(XDocument doc)
        {
            var infNFe = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "infNFe");
            // A document without infNFe falls back to "0.00", which parses to 0.
            var version = infNFe == null ? "0.00" : infNFe.Attribute("versao").Value;

            // Text that cannot be parsed gives 0. Parsing uses the invariant culture, so "4.00"
            // reads the same on every server.
            double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out var xmlVersion);

            return xmlVersion;
        }

        /// <summary>
        /// Because it is nested and private, only InvoiceBusiness code can use this holder of a
        /// CFOP code, an incidence count and a percentage.
        /// </summary>
        class CfopIncidence
        {
            public string CfopCode { get; set; }
            public int Incidence { get; set; }
            public double Percentage { get; set; }
        }
    }
}
