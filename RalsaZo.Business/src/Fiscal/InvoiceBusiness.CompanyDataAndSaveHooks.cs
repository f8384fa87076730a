/*
 * Copies the issuing company's data into an invoice and builds the access key used for the danfe.
 * It also uploads invoice XMLs to S3 before a save and downloads them after a read, and it casts
 * model lists to the interfaces that invoice processing expects. FillCompanyData normalizes the
 * company's CNPJ, IE, phone and billing address onto invoice.Company and
 * invoice.CompanyFatAddress. ValidateDanfeData then reads those fields, so it must run after them.
 * GetInvoiceModelFromDanfe reads the model back from the position where ValidateDanfeData writes
 * it. BeforeSaveInvoice and AfterGetInvoice go through the same six XML/URL pairs in the same
 * order and share installAttributes.ClientId and logger.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        #region "Methods"        

        /// <summary>
        /// Overwrites the company and billing-address fields on the invoice and creates either
        /// object first if it is null. It throws before touching the address if the company has no
        /// billing address, and by then Cnpj and OfficialName have already been written.
        /// </summary>
        public void FillCompanyData(Invoice invoice, ICompanyInvoice company)
        {
            if (invoice.Company == null)
            {
                invoice.Company = new CompanyConfiguration();
            }
            // Keeping only digits and parsing them as a long drops any leading zeros. For example,
            // "01.234.567/0001-89" becomes 1234567000189, which has 13 characters, so the padding
            // below restores "01234567000189".
            invoice.Company.Cnpj = Parser.ToInt64(Text.GetNumericCharacters(company.CNPJ)).ToString();

            if (invoice.Company.Cnpj.Length < 14)
            {
                invoice.Company.Cnpj = invoice.Company.Cnpj.PadLeft(14, '0');
            }

            // Outside production the real company name is replaced by a fixed text, so documents
            // issued in test environments carry that text instead of the legal name.
            if (Utils.Application.GetEnvironment(null) == ApplicationEnvironmentEnum.Production)
            {
                invoice.Company.OfficialName = company.Name;
            }
            else
            {
                invoice.Company.OfficialName = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
            }

            if (company.BillingAddressInvoice == null)
            {
                throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
            }

            if (invoice.CompanyFatAddress == null)
            {
                invoice.CompanyFatAddress = new CompanyAddress();
            }
            invoice.CompanyFatAddress.StreetName = company.BillingAddressInvoice.Address.RemoveSpecialCharacters();
            invoice.CompanyFatAddress.StreetNumber = company.BillingAddressInvoice.Number.RemoveSpecialCharacters();

            if (!string.IsNullOrEmpty(company.BillingAddressInvoice.Complement))
            {
                invoice.CompanyFatAddress.AddressComplement = company.BillingAddressInvoice.Complement.RemoveSpecialCharacters();
            }

            // A missing address ID is stored as 0 rather than null.
            invoice.CompanyFatAddress.AddressID = company.BillingAddressInvoice.AddressID ?? 0;
            invoice.CompanyFatAddress.Quarter = company.BillingAddressInvoice.Quarter.RemoveSpecialCharacters();
            invoice.CompanyFatAddress.City = company.BillingAddressInvoice.CityName.RemoveSpecialCharacters();
            invoice.CompanyFatAddress.StateUF = company.BillingAddressInvoice.StateName.RemoveSpecialCharacters();
            // The ZIP code goes through the same digits-only integer parse as the CNPJ, but it is
            // not padded back afterwards.
            invoice.CompanyFatAddress.ZipCode = Parser.ToInt32Nullable(Text.GetNumericCharacters(company.BillingAddressInvoice.ZipCode)).ToString();
            invoice.CompanyFatAddress.Country = company.BillingAddressInvoice.CountryName.RemoveSpecialCharacters();
            // Phone and IE use nullable parsing. A Nullable<long> without a value turns into an
            // empty string through ToString, and the IE check below relies on that.
            invoice.Company.Phone = Parser.ToInt64Nullable(Text.GetNumericCharacters(company.Phone)).ToString();
            invoice.Company.Ie = Parser.ToInt64Nullable(Text.GetNumericCharacters(company.IE)).ToString();

            // The IE is zero-padded to 12 digits only for the NFeProLabore model. Other models
            // keep whatever length the parse leaves.
            if (!string.IsNullOrEmpty(invoice.Company.Ie) && invoice.InvoiceModel == (int)InvoiceModelEnum.NFeProLabore)
            {
                invoice.Company.Ie = invoice.Company.Ie.PadLeft(12, '0');
            }

            // An empty IE is stored as null, so downstream code sees a missing IE as null and
            // never as an empty string.
            if (string.IsNullOrEmpty(invoice.Company.Ie))
            {
                invoice.Company.Ie = null;
            }
            invoice.Company.Im = company.IM;
            invoice.CompanyCrt = company.CrtNumber;
            invoice.TaxRegimeID = company.IdTaxRegime;
            // When the company has no special NFS-e regime, the invoice gets 6. SourceID is
            // handled the same way below and defaults to 1.
            invoice.NfseSpecialTaxRegime = company.NfseSpecialTaxRegime ?? 6;

            invoice.CompanyFatAddress.CityIbgeCode = company.BillingAddressInvoice.CityIbgeCode;
            invoice.CompanyFatAddress.CitySiafiCode = company.BillingAddressInvoice.CitySiafiCode;
            invoice.CompanyFatAddress.StateIbgeCode = company.BillingAddressInvoice.StateIbgeCode;
            invoice.CompanyFatAddress.CountryBacenCode = company.BillingAddressInvoice.CountryBacenCode;

            invoice.Company.Email = company.Email;
            invoice.Company.NfeProvider = company.NfeProvider;
            invoice.Company.NfceProvider = company.NfceProvider;
            invoice.Company.SourceID = company.SourceID ?? 1;
        }

        /// <summary>
        /// Checks the fields the key needs and throws InvalidOperationException for the first one
        /// that is missing. It then builds and returns the key string with its check digit.
        /// StateIbgeCode, IssueDate, Cnpj, InvoiceSerie and InvoiceNumber must already be set,
        /// which FillCompanyData provides for the company fields.
        /// </summary>
        public string ValidateDanfeData(Invoice invoice)
        {
            if (invoice.CompanyFatAddress.StateIbgeCode < 1)
            {
                throw new InvalidOperationException("Código da UF do emitente não preenchido na nota, portanto, não é possível gerar o danfe.");
            }

            if (invoice.IssueDate == null)
            {
                throw new InvalidOperationException("Ano e Mês de emissão não preenchido na nota, portanto, não é possível gerar o danfe.");
            }

            if (string.IsNullOrEmpty(invoice.Company.Cnpj))
            {
                throw new InvalidOperationException("CNPJ do emitente não preenchido na nota, portanto, não é possível gerar o danfe.");
            }

            if (string.IsNullOrEmpty(invoice.InvoiceSerie))
            {
                throw new InvalidOperationException("Série do Documento Fiscal não preenchido na nota, portanto, não é possível gerar o danfe.");
            }

            if (invoice.InvoiceNumber == null || invoice.InvoiceNumber < 1)
            {
                throw new InvalidOperationException("Número do Documento Fiscal não preenchido na nota, portanto, não é possível gerar o danfe.");
            }

            string invoiceModel;
            string cnpjCpf;

            // NFC-e and the default case take the document number from the company CNPJ. CT-e
            // takes it from invoice.InvoiceCarrier instead, so that object must not be null for
            // CT-e invoices.
            switch ((InvoiceModelEnum)invoice.InvoiceModel)
            {
                case InvoiceModelEnum.NFCe:
                    invoiceModel = "65"; // Código de uma nfce
                    cnpjCpf = invoice.Company.Cnpj.GetNumericCharacters().ToString().PadLeft(14, '0');
                    break;
                case InvoiceModelEnum.CTe:
                    invoiceModel = "57"; // Código de uma cte
                    cnpjCpf = invoice.InvoiceCarrier.CnpjCpf.GetNumericCharacters().ToString().PadLeft(14, '0');
                    break;
                default:
                    invoiceModel = "55"; // Código de uma nfe
                    cnpjCpf = invoice.Company.Cnpj.GetNumericCharacters().ToString().PadLeft(14, '0');
                    break;
            }

            // Each part is padded to a fixed width, giving 2+4+14+2+3+9+1+8 = 43 characters in
            // total. The loop below reads exactly 43 positions, so every part must keep its width.
            var invoiceIbgeCode = invoice.CompanyFatAddress.StateIbgeCode.ToString().PadLeft(2, '0');
            var dtIssue = invoice.IssueDate.Value.ToString("yyMM");
            var invoiceSerie = invoice.InvoiceSerie.PadLeft(3, '0');
            var invoiceNumber = invoice.InvoiceNumber.ToString().PadLeft(9, '0');

            // The emission type is "1" unless a contingency date is set, in which case it is "9".
            var emissionType = "1";

            if (invoice.ContingencyDate != null)
            {
                emissionType = "9";
            }

            // The eight-digit field is not random. It comes from a CRC32 of the series and number,
            // so the same series and number always produce the same value.
            var numeroAleatorio = (System.CRC32.Compute(Encoding.UTF8.GetBytes($"{invoice.InvoiceSerie}{invoice.InvoiceNumber}")) / 43).ToString().PadLeft(8, '0');
            var dados = invoiceIbgeCode + dtIssue + cnpjCpf + invoiceModel + invoiceSerie + invoiceNumber + emissionType + numeroAleatorio;
            var chaveNfeDiscreto = 0;

            // Each of the 43 characters is converted by Parser.ToInt32, multiplied by the
            // character at the same position in the weight string, and added to the running sum.
            for (int i = 0; i < 43; i++)
            {
                var dado = Parser.ToInt32(dados[i]);
                var multiplicador = Parser.ToInt32("4329876543298765432987654329876543298765432"[i]);
                chaveNfeDiscreto += (dado * multiplicador);
            }
            // The check digit is 11 minus the remainder of the sum divided by 11. For example, a
            // sum of 250 leaves 8 (250 = 22*11 + 8), which gives 3.
            var dígitoVerificador = 11 - chaveNfeDiscreto % 11;

            // Remainders of 0 or 1 would give 11 or 10, which are not single digits, so both map
            // to 0. For example, a sum of 243 leaves 1, which gives 0.
            if (chaveNfeDiscreto % 11 < 2)
            {
                dígitoVerificador = 0;
            }

            // The result is the same 43 characters that went into the sum, with the check digit
            // appended.
            return $"{invoiceIbgeCode}{dtIssue}{cnpjCpf}{invoiceModel}{invoiceSerie}{invoiceNumber}{emissionType}{numeroAleatorio}{dígitoVerificador}";
        }

        /// <summary>
        /// True only when the person is a rural producer, has a non-empty IE and is registered as
        /// an individual entity. All three conditions are required.
        /// </summary>
        public bool TaxPayerIndividual(PersonInvoice personInvoice)
        {
            return personInvoice.IsRuralProducer && !string.IsNullOrEmpty(personInvoice.Ie) && personInvoice.PersonEntityType == PersonEntityTypesEnum.Individual;
        }

        /// <summary>
        /// Saves the invoice first and only then hands it to InvoiceIssuerBusiness. If the save
        /// fails, the issuer step is never reached.
        /// </summary>
        public void CompleteNFCeContigencyCouponOffline(Invoice invoice)
        {
            try
            {
                SaveInvoice(invoice);

                new InvoiceIssuerBusiness(installAttributes, logger).CompleteNFCeContigencyCouponOffline(invoice);
            }
            catch (Exception ex)
            {
                // Any failure from either step is rethrown with a fixed prefix, and the original
                // exception is kept as the inner exception.
                throw new InvalidOperationException($"Erro ao completar o processo de envio da NFCe gerada em modo offline -- {ex.Message}", ex);
            }
        }

        /// <summary>
        /// For NFS-e the whole Danfe string is returned unchanged. For other models the method
        /// returns the two-character model code.
        /// </summary>
        public string GetInvoiceModelFromDanfe(Invoice invoice)
        {
            if (invoice.InvoiceModel == (int)InvoiceModelEnum.NFSe)
            {
                return invoice.Danfe;
            }
            // The model sits at index 20 because ValidateDanfeData places 2 + 4 + 14 = 20
            // characters before it. A Danfe shorter than 22 characters makes Substring throw. A
            // null Danfe falls back to "65" for NFC-e and "55" for every other model.
            return invoice.Danfe?.Substring(20, 2) ?? (invoice.InvoiceModel != (int)InvoiceModelEnum.NFCe ? "55" : "65");
        }

        /// <summary>
        /// Grava no S3 os XMLs da nota que ainda não possuem URL, preenchendo as URLs correspondentes na nota.
        /// </summary>
        /// <param name="invoice">Nota cujos XMLs devem ser gravados.</param>
        /// <returns>Boolean indicando sucesso ou não da gravação.</returns>
        private bool BeforeSaveInvoice(Invoice invoice)
        {
            string errorMessage = null;
            // One timestamp-plus-GUID prefix is shared by every upload in this call, so the files
            // of a single save differ only by their suffix.
            var fileNamePrefix = $"{DateTime.Now.ToString("yyyyMMdd_HHmmssfff")}_{Guid.NewGuid().ToString().ToLower().Replace("-", "")}";

            try
            {
                // Each XML is uploaded only when it has text and no URL yet. XMLs that were
                // already stored are skipped, and an invoice with nothing to upload still returns
                // true.
                if (!string.IsNullOrEmpty(invoice.Xml) && string.IsNullOrEmpty(invoice.XmlUrl))
                {
                    // Only the main XML is checked for Base64 and decoded before upload. The other
                    // five XMLs are uploaded exactly as they are.
                    if (Utils.Application.TryFromBase64String(invoice.Xml, out var decodedXml))
                    {
                        invoice.Xml = decodedXml;
                    }

                    var s3FileName = $"{fileNamePrefix}_InvoiceXml";
                    // The URL returned by the upload is written back to the invoice, and that URL
                    // is what the later skip check relies on.
                    invoice.XmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.RalsaZo, installAttributes.ClientId, s3FileName, invoice.Xml, logger);
                }
            }
            catch (Exception ex)
            {
                // The first failing upload logs and returns false without attempting the remaining
                // XMLs. URLs set by earlier successful uploads stay on the invoice.
                errorMessage = $"Invoice S3 Error -- Erro ao gravar Xml Invoice no S3 -- {ex.Message}";
                logger.WriteError(ex, errorMessage, null, MethodBase.GetCurrentMethod());
                return false;
            }

            try
            {
                if (!string.IsNullOrEmpty(invoice.CancelXml) && string.IsNullOrEmpty(invoice.CancelXmlUrl))
                {
                    var s3FileName = $"{fileNamePrefix}_InvoiceXmlCancel";
                    invoice.CancelXmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.RalsaZo, installAttributes.ClientId, s3FileName, invoice.CancelXml, logger);
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"Invoice S3 Error -- Erro ao gravar Xml Invoice Cancel no S3 -- {ex.Message}";
                logger.WriteError(ex, errorMessage, null, MethodBase.GetCurrentMethod());
                return false;
            }

            try
            {
                if (!string.IsNullOrEmpty(invoice.CorrectionXml) && string.IsNullOrEmpty(invoice.CorrectionXmlUrl))
                {
                    var s3FileName = $"{fileNamePrefix}_InvoiceXmlCorrection";
                    invoice.CorrectionXmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.RalsaZo, installAttributes.ClientId, s3FileName, invoice.CorrectionXml, logger);
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"Invoice S3 Error -- Erro ao gravar Xml Invoice Correction no S3 -- {ex.Message}";
                logger.WriteError(ex, errorMessage, null, MethodBase.GetCurrentMethod());
                return false;
            }

            try
            {
                if (!string.IsNullOrEmpty(invoice.ProtocolXml) && string.IsNullOrEmpty(invoice.ProtocolXmlUrl))
                {
                    var s3FileName = $"{fileNamePrefix}_InvoiceXmlProtocol";
                    invoice.ProtocolXmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.RalsaZo, installAttributes.ClientId, s3FileName, invoice.ProtocolXml, logger);
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"Invoice S3 Error -- Erro ao gravar Xml Invoice Protocol no S3 -- {ex.Message}";
                logger.WriteError(ex, errorMessage, null, MethodBase.GetCurrentMethod());
                return false;
            }

            try
            {
                if (!string.IsNullOrEmpty(invoice.CancelProtocolXml) && string.IsNullOrEmpty(invoice.CancelProtocolXmlUrl))
                {
                    var s3FileName = $"{fileNamePrefix}_InvoiceXmlProtocolCancel";
                    invoice.CancelProtocolXmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.RalsaZo, installAttributes.ClientId, s3FileName, invoice.CancelProtocolXml, logger);
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"Invoice S3 Error -- Erro ao gravar Xml Invoice Protocol Cancel no S3 -- {ex.Message}";
                logger.WriteError(ex, errorMessage, null, MethodBase.GetCurrentMethod());
                return false;
            }

            try
            {
                if (!string.IsNullOrEmpty(invoice.CorrectionProtocolXml) && string.IsNullOrEmpty(invoice.CorrectionProtocolXmlUrl))
                {
                    var s3FileName = $"{fileNamePrefix}_InvoiceXmlProtocolCorrection";
                    invoice.CorrectionProtocolXmlUrl = AmazonHelper.UploadText(AmazonHelper.S3Places.RalsaZo, installAttributes.ClientId, s3FileName, invoice.CorrectionProtocolXml, logger);
                }
            }
            catch (Exception ex)
            {
                errorMessage = $"Invoice S3 Error -- Erro ao gravar Xml Invoice Protocol Correction no S3 -- {ex.Message}";
                logger.WriteError(ex, errorMessage, null, MethodBase.GetCurrentMethod());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Processa o retorno da busca de uma invoice, baixando arquivos posicionados na amazon.
        /// </summary>
        private void AfterGetInvoice(Invoice invoice)
        {
            // A null invoice is returned as is, so callers can pass the result of a lookup that
            // found nothing.
            if (invoice == null)
            {
                return;
            }

            string errorMessage;

            // Each XML is downloaded only when its text is empty and a URL is stored. This is the
            // reverse of the rule BeforeSaveInvoice uses when uploading.
            if (string.IsNullOrEmpty(invoice.Xml) && !string.IsNullOrEmpty(invoice.XmlUrl))
            {
                try
                {
                    invoice.Xml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.RalsaZo,
                        installAttributes.ClientId, invoice.XmlUrl, logger);
                }
                catch (System.Exception ex)
                {
                    errorMessage = $"Invoice S3 Error -- Erro ao obter Xml Invoice do S3 -- {ex.Message}";
                    logger.WriteError(ex, errorMessage, $"InvoiceID={invoice.InvoiceID}", MethodBase.GetCurrentMethod());
                    // Unlike the save hook, a failed download is logged with the invoice ID and
                    // thrown, so the read fails instead of returning an invoice with a missing
                    // XML.
                    throw new InvalidOperationException(errorMessage, ex);
                }
            }

            if (string.IsNullOrEmpty(invoice.CancelXml) && !string.IsNullOrEmpty(invoice.CancelXmlUrl))
            {
                try
                {
                    invoice.CancelXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.RalsaZo,
                        installAttributes.ClientId, invoice.CancelXmlUrl, logger);
                }
                catch (System.Exception ex)
                {
                    errorMessage = $"Invoice S3 Error -- Erro ao obter Xml Cancel Invoice do S3 -- {ex.Message}";
                    logger.WriteError(ex, errorMessage, $"InvoiceID={invoice.InvoiceID}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException(errorMessage, ex);
                }
            }

            if (string.IsNullOrEmpty(invoice.CorrectionXml) && !string.IsNullOrEmpty(invoice.CorrectionXmlUrl))
            {
                try
                {
                    invoice.CorrectionXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.RalsaZo,
                        installAttributes.ClientId, invoice.CorrectionXmlUrl, logger);
                }
                catch (System.Exception ex)
                {
                    errorMessage = $"Invoice S3 Error -- Erro ao obter Xml Correction Invoice do S3 -- {ex.Message}";
                    logger.WriteError(ex, errorMessage, $"InvoiceID={invoice.InvoiceID}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException(errorMessage, ex);
                }
            }

            if (string.IsNullOrEmpty(invoice.ProtocolXml) && !string.IsNullOrEmpty(invoice.ProtocolXmlUrl))
            {
                try
                {
                    invoice.ProtocolXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.RalsaZo,
                        installAttributes.ClientId, invoice.ProtocolXmlUrl, logger);
                }
                catch (System.Exception ex)
                {
                    errorMessage = $"Invoice S3 Error -- Erro ao obter Xml Protocol Invoice do S3 -- {ex.Message}";
                    logger.WriteError(ex, errorMessage, $"InvoiceID={invoice.InvoiceID}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException(errorMessage, ex);
                }
            }

            if (string.IsNullOrEmpty(invoice.CancelProtocolXml) && !string.IsNullOrEmpty(invoice.CancelProtocolXmlUrl))
            {
                try
                {
                    invoice.CancelProtocolXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.RalsaZo,
                        installAttributes.ClientId, invoice.CancelProtocolXmlUrl, logger);
                }
                catch (System.Exception ex)
                {
                    errorMessage = $"Invoice S3 Error -- Erro ao obter Xml Protocol Cancel Invoice do S3 -- {ex.Message}";
                    logger.WriteError(ex, errorMessage, $"InvoiceID={invoice.InvoiceID}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException(errorMessage, ex);
                }
            }

            if (string.IsNullOrEmpty(invoice.CorrectionProtocolXml) && !string.IsNullOrEmpty(invoice.CorrectionProtocolXmlUrl))
            {
                try
                {
                    invoice.CorrectionProtocolXml = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.RalsaZo,
                        installAttributes.ClientId, invoice.CorrectionProtocolXmlUrl, logger);
                }
                catch (System.Exception ex)
                {
                    errorMessage = $"Invoice S3 Error -- Erro ao obter Xml Protocol Correction Invoice do S3 -- {ex.Message}";
                    logger.WriteError(ex, errorMessage, $"InvoiceID={invoice.InvoiceID}", MethodBase.GetCurrentMethod());
                    throw new InvalidOperationException(errorMessage, ex);
                }
            }
        }

        #endregion

        #region "Cast Objects"

        /// <summary>
        /// Each cast method projects the list into a new list by casting every element to the
        /// interface. An element that does not implement the interface throws InvalidCastException,
        /// and a null list makes Select throw ArgumentNullException.
        /// </summary>
        public System.Collections.Generic.IList<ITransactionNatureInvoice> CastITransactionNatureInvoice(System.Collections.Generic.List<TransactionNature> list)
        {
            return list.Select(a => (ITransactionNatureInvoice)a).ToList();
        }

        public System.Collections.Generic.IList<ITransactionNatureInvoice> CastITransactionNatureInvoice(System.Collections.Generic.List<RalsaZo.Models.Sync.TransactionNature> list)
        {
            return list.Select(a => (ITransactionNatureInvoice)a).ToList();
        }

        public System.Collections.Generic.List<ITransactionNatureTaxCfopInvoice> CastITransactionNatureTaxCfopInvoice(System.Collections.Generic.List<TransactionNatureCfop> list)
        {
            return list.Select(a => (ITransactionNatureTaxCfopInvoice)a).ToList();
        }

        public System.Collections.Generic.List<ITransactionNatureTaxCfopInvoice> CastITransactionNatureTaxCfopInvoice(System.Collections.Generic.List<RalsaZo.Models.Sync.TransactionNatureTaxCfop> list)
        {
            return list.Select(a => (ITransactionNatureTaxCfopInvoice)a).ToList();
        }

        public System.Collections.Generic.List<ITransactionNatureTaxCfopItemInvoice> CastITransactionNatureTaxCfopItemInvoice(System.Collections.Generic.List<TransactionNatureCfopItem> list)
        {
            return list.Select(a => (ITransactionNatureTaxCfopItemInvoice)a).ToList();
        }

        public System.Collections.Generic.List<ITransactionNatureTaxCfopItemInvoice> CastITransactionNatureTaxCfopItemInvoice(System.Collections.Generic.List<RalsaZo.Models.Sync.TransactionNatureTaxCfopItem> list)
        {
            return list.Select(a => (ITransactionNatureTaxCfopItemInvoice)a).ToList();
        }

        public System.Collections.Generic.IList<ITaxCalcInvoice> CastITaxCalculationInvoice(System.Collections.Generic.List<TaxCalc> list)
        {
            return list.Select(a => (ITaxCalcInvoice)a).ToList();
        }

        public System.Collections.Generic.IList<ITaxCalcInvoice> CastITaxCalculationInvoice(System.Collections.Generic.List<RalsaZo.Models.Sync.TaxCalculation> list)
        {
            return list.Select(a => (ITaxCalcInvoice)a).ToList();
        }

        public System.Collections.Generic.IList<ITaxIBPTInvoice> CastITaxIBPTInvoice(System.Collections.Generic.List<TaxIBPT> list)
        {
            return list.Select(a => (ITaxIBPTInvoice)a).ToList();
        }

        public System.Collections.Generic.IList<ITaxIBPTInvoice> CastITaxIBPTInvoice(System.Collections.Generic.List<RalsaZo.Models.Sync.TaxIBPT> list)
        {
            return list.Select(a => (ITaxIBPTInvoice)a).ToList();
        }

        /// <summary>
        /// This is the only cast method that accepts a null list. It returns null instead of an
        /// empty list.
        /// </summary>
        public System.Collections.Generic.IList<IFiscalInvoiceDownloadAllowed> CastIFiscalInvoiceDownloadAllowedInvoice(System.Collections.Generic.List<FiscalInvoiceDownloadAllowed> list)
        {
            if (list == null)
            {
                return null;
            }
            return list.Select(a => (IFiscalInvoiceDownloadAllowed)a).ToList();
        }

        #endregion
    }
}
