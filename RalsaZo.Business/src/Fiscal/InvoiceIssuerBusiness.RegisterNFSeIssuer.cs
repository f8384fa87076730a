/*
 * Builds and submits the data that registers a company as an NFSe issuer, runs tax calculation for
 * an invoice, and handles invoices stored in S3 for contingency. FillCompanyData copies the
 * company record into the IssuerData used for registration, normalising digits and stripping
 * special characters. RegisterNFSeIssuer and CalcItemTax both build a RalsaZo.Utils.InvoiceIssuer
 * from the company certificate, the install token and a user token from GetUserToken. GetUserToken
 * caches that token in Redis per client. Contingency invoices are read from S3 either for one
 * order key or as a whole object that is saved to the database and then deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Amazon.S3.Model;
using RalsaZo.Business.Partners.Migrate;
using RalsaZo.Business.Person;
using RalsaZo.Business.Tax;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Stock;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners.Migrate;
using RalsaZo.Models.Person;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Models.Common;


namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Registrar emissor de NFSe
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public ResponseInvoiceIssuerRegisterNFSeIssuer RegisterNFSeIssuer(FiscalNfse config)
        {
            // The company is loaded once and used for the CNPJ check, the issuer data, the logo
            // and the certificate passed to InvoiceIssuer.
            var companyBusiness = new CompanyBusiness(installAttributes, logger);
            var company = companyBusiness.GetFull();
            var ret = new ResponseInvoiceIssuerRegisterNFSeIssuer();

            //exceção para retirar as empresas fora do ADN
            if (Text.GetNumericCharacters(company.CNPJ).ToString() == "13998916000124" && installAttributes.ClientId != 802614) return null;

            // environment is 1 in Production and 2 in every other environment. A null
            // NfseFederalEnvironment is sent as false.
            var IssuerData = new IssuerData
            {
                environment             = Utils.Application.GetEnvironment() == ApplicationEnvironmentEnum.Production ? 1 : 2,
                nameCert                = company.CertificateNfeName,
                passwordCert            = company.CertificateNfePassword,
                nfseUser                = config.NfseUser,
                nfsePassword            = config.NfsePassword,
                NfsePrimaryAuthenticationKey = config.NfsePrimaryAuthenticationKey,
                NfseFederalEnvironment = config.NfseFederalEnvironment ?? false,
                NfseSpecialTaxRegime = config.NfseSpecialTaxRegime
            };

            // Throws InvalidOperationException when the company has no billing address, so no
            // registration call is made in that case.
            FillCompanyData(IssuerData, company);

            IssuerData.Logo = companyBusiness.GetLogoBase64();
            // GetUserToken(null) returns string.Empty at its first check, so registration always
            // sends an empty user token.
            var issuer = new RalsaZo.Utils.InvoiceIssuer(company.CertificateNfeName, company.CertificateNfePassword, installAttributes.Token, GetUserToken(null), logger);

            return issuer.RegisterNFSeIssuer(IssuerData);
        }

        /// <summary>
        /// Preenche os dados da empresa para emissão de nota
        /// </summary>
        /// <param name="issuerData"></param>
        /// <param name="company"></param>
        private void FillCompanyData(IssuerData issuerData, RalsaZo.Models.Fiscal.ICompanyInvoice company)
        {
            // IssuerData may already hold Company or Address objects; they are reused and only
            // created when null.
            if (issuerData.Company == null) issuerData.Company = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration();

            // Parsing the digits to Int64 drops leading zeros. For example, "01.234.567/0001-89"
            // becomes "01234567000189", then 1234567000189, then the 13-character "1234567000189",
            // which the padding below restores to 14 digits.
            issuerData.Company.Cnpj = Parser.ToInt64(Text.GetNumericCharacters(company.CNPJ)).ToString();

            //Padrão da lib exige 14 dígitos.
            if (issuerData.Company.Cnpj.Length < 14)
            {
                issuerData.Company.Cnpj = issuerData.Company.Cnpj.PadLeft(14, '0');
            }

            issuerData.Company.OfficialName = company.Name;
            issuerData.Company.AlternativeName = company.AlternativeName;

            // This check runs after the CNPJ and names have been written, so a throw leaves
            // issuerData partly filled.
            if (company.BillingAddressInvoice == null)
            {
                throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
            }

            if (issuerData.Address == null) issuerData.Address = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress();
            issuerData.Address.StreetName = company.BillingAddressInvoice.Address.RemoveSpecialCharacters();
            issuerData.Address.StreetNumber = company.BillingAddressInvoice.Number.RemoveSpecialCharacters();
            if (!string.IsNullOrEmpty(company.BillingAddressInvoice.Complement))
                issuerData.Address.AddressComplement = company.BillingAddressInvoice.Complement.RemoveSpecialCharacters();
            issuerData.Address.Quarter = company.BillingAddressInvoice.Quarter.RemoveSpecialCharacters();
            issuerData.Address.City = company.BillingAddressInvoice.CityName.RemoveSpecialCharacters();
            issuerData.Address.StateUF = company.BillingAddressInvoice.StateName.RemoveSpecialCharacters();
            // The zip is stored as a number turned back into a string, so leading zeros are not
            // kept. "01310-100" becomes 1310100. A null parse result gives an empty string.
            issuerData.Address.ZipCode = Parser.ToInt32Nullable(Text.GetNumericCharacters(company.BillingAddressInvoice.ZipCode)).ToString();
            issuerData.Address.Country = company.BillingAddressInvoice.CountryName.RemoveSpecialCharacters();

            // As with the zip, a phone that gives no number ends up as an empty string, not null.
            issuerData.Company.Phone = Parser.ToInt64Nullable(Text.GetNumericCharacters(company.Phone)).ToString();

            // When parsing gives no value, the nullable's ToString returns an empty string. The
            // check below turns that into null, so an empty IE is never sent as "".
            issuerData.Company.Ie = Parser.ToInt64Nullable(Text.GetNumericCharacters(company.IE)).ToString();
            if (string.IsNullOrEmpty(issuerData.Company.Ie))
            {
                issuerData.Company.Ie = null;
            }

            issuerData.Company.Im = company.IM;
            issuerData.CompanyCrt = company.CrtNumber;

            issuerData.Address.CityIbgeCode = company.BillingAddressInvoice.CityIbgeCode;
            issuerData.Address.CitySiafiCode = company.BillingAddressInvoice.CitySiafiCode;
            issuerData.Address.StateIbgeCode = company.BillingAddressInvoice.StateIbgeCode;
            issuerData.Address.CountryBacenCode = company.BillingAddressInvoice.CountryBacenCode;

            issuerData.Company.Email = company.Email;
            issuerData.Company.NfeProvider = company.NfeProvider;
            issuerData.Company.NfceProvider = company.NfceProvider;
            // A company without a SourceID is sent as Enum_SourceId.Undefined.
            issuerData.Company.SourceID = company.SourceID.HasValue ? company.SourceID.Value : (int)Enum_SourceId.Undefined;
            // The install's ClientId is used, not a value from the company record.
            issuerData.Company.InstallID = installAttributes.ClientId;
        }

        /// <summary>
        /// obter a matriz tributária para calcular os impostos de cada item
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public RalsaZo.Models.Fiscal.Invoice CalcItemTax(Invoice invoice)
        {
            // The company is read straight from the data-access layer, here only for the
            // certificate name and password.
            var company = new CompanyDataAccess(installAttributes, logger).GetFull();

            var tax = new TaxCalcDataAccess(installAttributes, logger);
            // A matrix row is kept only if today falls inside its optional start and end dates. It
            // must also either have the same homologation flag as the invoice (null counts as
            // false) or be marked InSystem. InSystem rows skip only the homologation match, not
            // the date check.
            invoice.taxMatrix = tax.List() //null para trazer os itens da matriz tributária sem filtro de validade
                                     .Where(aa =>
                                        (!aa.StartDate.HasValue || aa.StartDate <= DateTime.Today) && (!aa.EndDate.HasValue || aa.EndDate >= DateTime.Today)
                                            &&
                                        (invoice.InHomologation.GetValueOrDefault() == aa.InHomologation.GetValueOrDefault()
                                        ||
                                        aa.InSystem) //trazer âncoras que estão como InSystem
                                 ).ToList();

            //caso definido uma plataforma de origem, informar na nota
            if(installAttributes != null && installAttributes.SourceId > 0)
            {
                // A positive install SourceId overrides whatever source the invoice's company
                // already carries.
                invoice.Company.SourceID = installAttributes.SourceId;
            }

            // Unlike registration, the user token here depends on the invoice model, and the
            // homologation flag is passed so Calc runs against that environment.
            var result = new RalsaZo.Utils.InvoiceIssuer(
                                company.CertificateNfeName,
                                company.CertificateNfePassword,
                                installAttributes.Token,
                                GetUserToken((InvoiceModelEnum)invoice.InvoiceModel),
                                logger,
                                invoice.InHomologation
                                ).Calc(invoice);

            if (result.invoice == null)
            {
                // Only the first error message is used. When the invoice is in homologation, " em
                // Homologação" is added to it.
                throw new Exception(result.errors.FirstOrDefault().message + (invoice.InHomologation == true ? " em Homologação" : string.Empty));
            }
            else
            {
                return result.invoice;
            }
        }

        /// <summary>
        /// token de envio para consulta
        /// </summary>
        /// <param name="invoiceModel"></param>
        /// <returns></returns>
        private string GetUserToken(InvoiceModelEnum? invoiceModel = null, bool forceClearCache = false)
        {
            // Only a null model returns early. Any model value goes on to the cache and Migrate
            // lookup.
            if (invoiceModel == null && invoiceModel != InvoiceModelEnum.NFSe) return string.Empty;

            // The key is per install ClientId, so every invoice model of one client shares one
            // cached token.
            string redisKey = $"MigrateUserToken_{installAttributes.ClientId}"; ;
            var userToken = string.Empty;

            //recuperar do cache
            if (!forceClearCache)
            {
                // An empty cached value counts as a miss, so an empty token stored earlier leads
                // to a new Migrate lookup.
                userToken = RedisHelper.GetCache<string>(logger, redisKey);
                if (!string.IsNullOrEmpty(userToken))
                {
                    return userToken;
                }
            }

            //recuperar da migrate
            var migrateClientConfiguration = new MigrateBusiness(installAttributes, logger).GetClientConfiguration();
            // When there is no Migrate configuration, nothing is cached and an empty token is
            // returned.
            if (migrateClientConfiguration == null)
            {
                return string.Empty;
            }
            // AccessToken is used first, then EmpAK, and an empty string if both are empty.
            userToken = !string.IsNullOrEmpty(migrateClientConfiguration.AccessToken) ? migrateClientConfiguration.AccessToken : !string.IsNullOrEmpty(migrateClientConfiguration.EmpAK) ? migrateClientConfiguration.EmpAK : string.Empty;

            //envia para o cache
            RedisHelper.SetCache(logger, redisKey, userToken, TimeSpan.FromMinutes(30d));

            return userToken;
        }

        /// <summary>
        /// obter valor correto do OriginKey para envio do pedido
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public string GetOriginkey(Invoice invoice)
        {
            // Mobile-origin invoices are keyed by their OfflineID. All other origins use OriginKey
            // as a string.
            return invoice.OriginID == (int)Enum_OriginId.Mobile ? invoice.OfflineID : invoice.OriginKey.ToString();
        }

        /// <summary>
        /// Permite ou não emitir nota, utilizado para bloqueio financeiro
        /// </summary>
        /// <returns></returns>
        public bool AllowInvoiceIssuing()
        {
            var invoiceIssuerDAC = new InvoiceIssuerDataAccess(installAttributes, logger);            
            // The data-access call returns an integer flag. Only the value 1 allows issuing.
            return invoiceIssuerDAC.AllowInvoiceIssuing() == 1;
        }

        /// <summary>
        /// Obter NFCe do s3
        /// </summary>
        /// <param name="originID"></param>
        /// <param name="originKey"></param>
        /// <param name="inHomologation"></param>
        /// <returns></returns>
        public Invoice getInvoiceByOrderS3(int originID, string originKey, bool? inHomologation = false)
        {
            // Homologation invoices are never looked up in S3. Only a flag of exactly true skips
            // the lookup, so null still reads S3.
            if (inHomologation == true) return null;

            // The object key joins ClientId, originID and originKey with underscores, for example
            // client 7, origin 2, key "A1" gives "7_2_A1".
            var key = $"{installAttributes.ClientId}_{originID}_{originKey}";

            try
            {
                // Any failure, whether a download error or bad JSON, is swallowed and reported to
                // the caller as null, the same as "not found".
                return JsonHelper.Deserialize<Invoice>(AmazonHelper.DownloadText(AmazonHelper.S3Places.S3UserContingencyInvoice, installAttributes.ClientId, key, logger));
            }
            catch
            {
                return null;
            }
        }

        public void SendInvoiceToPartners(int invoiceID)
        {
        }

        public int GetInvoiceIdByDanfe(string danfe)
        {
            // Looks up the invoice id for a DANFE key through the data-access layer. The result
            // comes straight from InvoiceIdGetByDanfe.
            return new InvoiceIssuerDataAccess(installAttributes, logger).InvoiceIdGetByDanfe(danfe);
        }

        private void SaveContingencyInvoiceFromS3(S3Object i)
        {
            // Download errors are not caught here and reach the caller. Only JSON and database
            // errors below are logged.
            using (Stream stream = AmazonHelper.DownloadStream(i.BucketName, i.Key))
            {
                var content = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                var invoice = new Invoice();
                try
                {
                    invoice = JsonConvert.DeserializeObject<Invoice>(content);

                    // An invoice without an id is matched against one already issued by CNPJ,
                    // model, series, number and DANFE, so saving updates that record instead of
                    // adding a copy. InvoiceNumber.Value requires a number to be present.
                    if (invoice.InvoiceID == 0)
                    {
                        invoice.InvoiceID = new InvoiceBusiness(installAttributes, logger).CheckExistInvoiceIssuedByInvoiceNumber(invoice.InvoiceID, invoice.Company.Cnpj, invoice.InvoiceModel, invoice.InvoiceSerie,
                            invoice.InvoiceNumber.Value, invoice.Danfe, false);
                    }
                    //insere no banco
                    try
                    {
                        // SaveInvoice returns the stored invoice, and its InvoiceID is what the
                        // control rows below are linked to.
                        invoice = new InvoiceBusiness(installAttributes, logger).SaveInvoice(invoice);

                        // sub items: salvar invoice control
                        if (invoice.InvoiceControl.Count > 0)
                        {
                            invoice.InvoiceControl.ForEach(ic =>
                            {
                                ic.InvoiceID = invoice.InvoiceID;
                                new InvoiceBusiness(installAttributes, logger).SaveInvoiceControl(ic);
                            });
                        }
                        //deleta arquivo do bucket do aws
                        AmazonHelper.DeleteItem(i.BucketName, i.Key, logger);
                    }
                    catch (Exception ex)
                    {
                        // Database errors are logged with a "Database" tag and not rethrown, so
                        // the caller goes on normally.
                        logger.WriteError(ex, $"SaveInvoiceInS3Contingency -- Database -- {ex.Message}", null, MethodBase.GetCurrentMethod());
                    }
                }
                catch (Exception ex)
                {
                    // A JSON failure is logged with its own "JSON" tag. No save is attempted and
                    // the object is not deleted.
                    logger.WriteError(ex, $"SaveInvoiceInS3Contingency -- JSON -- {ex.Message}", null, MethodBase.GetCurrentMethod());
                }
            }

            return;
        }
    }
}
