/*
 * Builds, saves and returns the invoice for a desktop order. BuildInvoiceFromDesktop first looks
 * for an invoice already stored for the order. If that invoice's Danfe is marked as contingency,
 * it gets its environment and XML filled in and is returned as it is. Otherwise a new online
 * invoice is built and given certificate, NFC-e QR, time zone and tax matrix data. An S3 copy with
 * a control status of 61 takes precedence over that new invoice. If there is no such copy, the
 * number of an already saved record with the same OfflineID is reused, or a new number is drawn,
 * before saving. GetSignedXml and GetInvoiceBasicInfo serve both this path and other callers.
 */
using Dapper;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Fiscal;
using RalsaZo.Common;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Library.TEF;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Queue;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using Microsoft.Win32;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {

        #region Todos this metodos que chama "getinvoiceNumber" é provisório até resolver as pendencias da funcionalidade de notas sincronas



        /// <summary>
        /// Offline mode becomes the first argument of GenerateInvoiceNumber, so Online passes
        /// false; the model enum is passed as its int value.
        /// </summary>
        public InvoiceNumber GetinvoiceNumber(InvoiceModelEnum invoiceModel, InvoiceGenerationModeEnum generationMode)
        {
            return GenerateInvoiceNumber(generationMode == InvoiceGenerationModeEnum.Offline, (int)invoiceModel);
        }


        public Invoice BuildInvoiceFromDesktop(InvoiceModelEnum invoiceModel, InvoiceOriginEnum invoiceSource, int OrderID, int emissionCode, string additionalInformation, int? consumerPresenceCode, int? intermediaryCode, string intermediaryCNPJ, string intermediaryIdentification, string returnAccessKey, int? shippingTypeID, int? emissionCodeNFeService)
        {
            var invoice = new Invoice();
            InvoiceIssuerBusiness invoiceIssuerBusiness = new InvoiceIssuerBusiness(installAttributes, logger);

            // The lookup starts from an empty Invoice rather than null, so when no invoice exists
            // for the order its Danfe is empty and IsContingency returns false.
            var InvoiceExisted = new Invoice();
            var invoiceChecked = GetInvoiceByOriginKey(invoiceModel, InvoiceOriginEnum.ByOrder, OrderID);
            if (invoiceChecked != null)
            {
                InvoiceExisted = invoiceChecked;
            }
            if (IsContingency(InvoiceExisted?.Danfe))
            {
                // Environment is 1 in production and 2 in every other environment.
                if (Utils.Application.GetEnvironment() == ApplicationEnvironmentEnum.Production)
                {
                    InvoiceExisted.Environment = 1;
                }
                else
                {
                    InvoiceExisted.Environment = 2;
                }
                // This can throw InvalidOperationException when the S3 download fails; in that
                // case nothing is returned.
                GetSignedXml(InvoiceExisted);
                return InvoiceExisted;
            }
            // The invoice is always built in Online mode, whatever model or source is passed.
            invoice = BuildInvoice(InvoiceGenerationModeEnum.Online, invoiceModel, invoiceSource, OrderID, emissionCode, additionalInformation, consumerPresenceCode: consumerPresenceCode, IntermediaryCode: intermediaryCode, IntermediaryCNPJ: intermediaryCNPJ, IntermediaryIdentification: intermediaryIdentification, returnAccessKey: returnAccessKey, shippingTypeID: shippingTypeID, emissionCodeNFeService: emissionCodeNFeService);
            // OfflineID ties this invoice to any saved record at the GetInvoiceIDByOfflineID
            // lookup below, so it must be set before that lookup.
            if (String.IsNullOrEmpty(invoice.OfflineID)) { invoice.OfflineID = Guid.NewGuid().ToString(); }

            var fleetConfig = new FiscalBusiness(installAttributes, logger).GetFiscalConfig();
            // Any value of SendInvoiceEmail other than true gives 0.
            invoice.Company.SendEmailNfe = fleetConfig.SendInvoiceEmail == true ? 1 : 0;
            invoice.Company.CertificateNfeName = fleetConfig.HostedCertificateFile;
            invoice.Company.CertificateNfePassword = fleetConfig.HostedCertificatePassword;
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFCe)
            {
                var nfceconfig = new FiscalBusiness(installAttributes, logger).GetNfceConfig();

                invoice.QRCodeTokenCsc = nfceconfig.NfceQrCodeCSC;
                invoice.QRCodeTokenID = nfceconfig.NfceQrCodeID;
            }
            var cert = invoice.Company.CertificateNfeName;
            var pass = invoice.Company.CertificateNfePassword;
            //PRENCHE DATEOUT
            invoice.ConfiguredTimeZone = installAttributes.ConfiguredTimeZone;
            // If the install has no configured time zone, the client time zone resolved from an
            // empty key is used.
            if (invoice.ConfiguredTimeZone == null) invoice.ConfiguredTimeZone = RalsaZo.Library.DateFunctions.GetClientTimeZone(string.Empty, false);
            // This value is provisional: IssueDate is overwritten later with the time for the
            // issuer's state.
            invoice.IssueDate = installAttributes.GetNow();
            if (invoice.taxMatrix == null)
            {
                // Only tax rows that match the invoice's homologation flag, or that are flagged
                // InSystem, are kept; for TaxRegimeID 4 they are narrowed again to that regime.
                invoice.taxMatrix = new TaxCalcDataAccess(installAttributes, logger).List().Where(x => invoice.InHomologation == x.InHomologation || x.InSystem).ToList();

                if (invoice.TaxRegimeID == 4)
                    invoice.taxMatrix = invoice.taxMatrix.Where(x => x.TaxRegimeID == invoice.TaxRegimeID).ToList();

            }
            string originKey = invoiceIssuerBusiness.GetOriginkey(invoice);

            Invoice invoiceS3 = invoiceIssuerBusiness.getInvoiceByOrderS3(invoice.OriginID, originKey, invoice.InHomologation);
            // A stored S3 copy with any control entry whose SendStatusID is 61 replaces the
            // freshly built invoice entirely.
            if (invoiceS3 != null && invoiceS3.InvoiceControl.Count > 0 && invoiceS3.InvoiceControl.Any(x => x.SendStatusID == 61))
            {


                // The S3 copy is given the local InvoiceID found for its own OfflineID before it
                // is saved.
                invoiceS3.InvoiceID = GetInvoiceIDByOfflineID((InvoiceModelEnum)(invoiceS3.InvoiceModel), (InvoiceOriginEnum)(invoiceS3.OriginID), invoiceS3.OfflineID);
                SaveInvoice(invoiceS3);
                var danfe = invoiceIssuerBusiness.GetHtmlPreviewInvoiceIssuer(invoiceS3).danfe;

                return invoiceS3;
            }



            int invoiceID = new InvoiceBusiness(installAttributes, logger).GetInvoiceIDByOfflineID((InvoiceModelEnum)(invoice.InvoiceModel), (InvoiceOriginEnum)(invoice.OriginID), invoice.OfflineID);
            // When a saved record already carries this OfflineID, its number, series and Danfe are
            // copied, so no new number is drawn.
            if (invoiceID > 0)
            {
                InvoiceExisted = new InvoiceBusiness(installAttributes, logger).Get(invoiceID);
                invoice.InvoiceID = invoiceID;
                if (InvoiceExisted != null)
                {
                    invoice.InvoiceNumber = InvoiceExisted.InvoiceNumber;
                    invoice.InvoiceSerie = InvoiceExisted.InvoiceSerie;
                    invoice.Danfe = InvoiceExisted.Danfe;
                }
            }

            // A new number is generated only when no saved record was found; otherwise this is
            // null.
            var GenerateInvoiceImput = invoiceID > 0 ? null : GenerateInvoiceNumber(false, invoice.InvoiceModel, true, invoice.InHomologation);

            // The generated number is applied only when the invoice has neither a contingency date
            // nor a contingency reason.
            if (GenerateInvoiceImput != null && invoice.ContingencyDate == null && invoice.ContingencyReason == null)
            {
                invoice.InvoiceNumber = GenerateInvoiceImput.InvoiceNumberToUse;
                invoice.InvoiceSerie = GenerateInvoiceImput.InvoiceSerie.ToString();
                // The Danfe is recomputed after the number and series change, so it reflects the
                // new values.
                invoice.Danfe = ValidateDanfeData(invoice);
            }

            // The issue date is set again, this time for the state of the invoice's billing
            // address, and replaces the install-level time.
            invoice.IssueDate = Application.GetNow(invoice.CompanyFatAddress.StateUF);
            invoice.IsOwnIssuer = false;
            // The final IsOwnIssuer value depends only on whether the install holds the
            // EmissorNfeWin signature.
            invoice.IsOwnIssuer = invoiceIssuerBusiness.hasSignature(UpStoreEnum.EmissorNfeWin);


            SaveInvoice(invoice);
            return invoice;
        }
        private bool IsContingency(string danfe)
        {
            if (string.IsNullOrEmpty(danfe)) return false;
            // The character at index 34 equal to "9" marks contingency; a non-empty Danfe shorter
            // than 35 characters throws ArgumentOutOfRangeException.
            return danfe.Substring(34, 1) == "9";
        }
        public void GetSignedXml(Invoice invoice)
        {
            // XML is downloaded only when Xml is empty and XmlUrl is set; in every other case the
            // invoice is left unchanged.
            if (string.IsNullOrEmpty(invoice.Xml))
            {
                if (!string.IsNullOrEmpty(invoice.XmlUrl))
                    try
                    {
                        invoice.Xml = Utils.AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.Fiscal, installAttributes.ClientId, invoice.XmlUrl);
                    }
                    catch (Exception ex)
                    {
                        string Log = $"Invoice S3 Error -- Erro ao obter Xml InvoiceXmlSummary do S3 -- {ex.Message}";
                        logger.WriteError(ex, Log, $"invoiceXmlSummaryID={invoice.InvoiceID}", MethodInfo.GetCurrentMethod());
                        // The error is logged with the invoice ID and then rethrown wrapped, so
                        // callers see the S3 failure.
                        throw new InvalidOperationException(Log, ex);
                    }
            }
        }

        public InvoiceBasicInfo GetInvoiceBasicInfo(Invoice invoice)
        {
            // IsContigency is derived from the Danfe by the same check used in
            // BuildInvoiceFromDesktop.
            return new InvoiceBasicInfo()
            {
                InvoiceID = invoice.InvoiceID,
                Environment = invoice.Environment,
                InstallID = invoice.InstallID,
                IsSyncEmission = invoice.IsSyncEmission,
                InHomologation = invoice.InHomologation,
                InvoiceModel= invoice.InvoiceModel,
                IsContigency = IsContingency(invoice.Danfe)
            };
        }
        #endregion
    }
}
