/*
 * Reads and saves an install's fiscal settings: the general configuration plus separate desktop,
 * NFC-e, NF-e, CT-e, NFS-e and CF-e sections, each through a freshly built FiscalDataAccess. Some
 * saves do extra work around the plain read/write. The general save can fill in a hosted
 * certificate's expiry by downloading the file from S3. The CT-e save forces UseCte on when the
 * stored config already has emission. The NFS-e save registers GISS providers with an external
 * issuer and stores the returned credentials. Reads of the CF-e section compute a signature when
 * none is stored, by RSA-signing a string built from the company CNPJ with the HTTPS certificate's
 * private key.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Business.Fiscal;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using RalsaZo.Library.Extensions;
using RalsaZo.Library;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using RalsaZo.Business.Location;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Configuration
{
    public class FiscalBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FiscalBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// A missing CfeSignature is generated with returnEmptyWhenFail set to true, so a failure
        /// leaves it empty instead of throwing. The value is only placed on the returned object and
        /// is not saved here.
        /// </summary>
        public FiscalConfiguration GetFiscalConfiguration()
        {
            var fiscal = new FiscalDataAccess(installAttributes, logger).GetFiscalConfiguration();

            if (fiscal != null && fiscal.FiscalCfe != null && string.IsNullOrEmpty(fiscal.FiscalCfe.CfeSignature))
            {
                fiscal.FiscalCfe.CfeSignature = this.GenerateCfeSignature(true);
            }

            return fiscal;
        }

        public RalsaZo.Models.Fiscal.Fiscal GetFiscalConfig()
        {
            return new FiscalDataAccess(installAttributes, logger).Get();
        }

        public void SaveFiscalConfig(RalsaZo.Models.Fiscal.Fiscal companyConfiguration)
        {
            // The expiry is read from the certificate only when a date is present but unset
            // (DateTime.MinValue), UseHostedCertificate is on and a file name is given. In every
            // other case, including a null date, the config is saved as received.
            if (companyConfiguration.HostedCertificateDate != null)
            {
                if (!IsValidDate((DateTime)companyConfiguration.HostedCertificateDate) && companyConfiguration.UseHostedCertificate && companyConfiguration.HostedCertificateFile != null && companyConfiguration.HostedCertificateFile != string.Empty)
                {
                    this.GetCertificateDate(companyConfiguration);
                }
            }
            
            new FiscalDataAccess(installAttributes, logger).Update(companyConfiguration);
        }

        /// <summary>
        /// Only DateTime.MinValue counts as unset. Any other date, including one already in the
        /// past, is treated as valid.
        /// </summary>
        public static bool IsValidDate(DateTime date)
        {
            return date != DateTime.MinValue;
        }

        /// <summary>
        /// Writes the certificate's NotAfter into the passed object, so the Update call in
        /// SaveFiscalConfig stores the derived expiry.
        /// </summary>
        private void GetCertificateDate(RalsaZo.Models.Fiscal.Fiscal companyConfiguration)
        {
            byte[] byteArray = null;
            
            try
            {
                byteArray = AmazonHelper.DownloadByteArray(AmazonHelper.S3Places.Delivery3_AdmFiles, installAttributes.ClientId, companyConfiguration.HostedCertificateFile, null);

                // A null download is turned into an exception here, so the catch below rewraps it
                // with the file name, as it does for any S3 error.
                if (byteArray == null)
                {
                    throw new InvalidOperationException($"ByteArray retrived from S3 is null");
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Erro ao obter o certificado carregado no servidor -- fileName: {companyConfiguration.HostedCertificateFile} -- error: {e.Message}", e);
            }

            X509Certificate2 certificate = null;

            try
            {
                // The stored password is used to open the file. A wrong password or an unreadable
                // file surfaces as the InvalidOperationException below, with the original error as
                // its inner exception.
                certificate = Certificate.GetCertificate(byteArray, companyConfiguration.HostedCertificatePassword);
                companyConfiguration.HostedCertificateDate = certificate.NotAfter;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Ocorreu um erro ao processar o certificado carregado: {e.Message}", e);
            }
        }

        public FiscalDesktop GetDesktopConfig()
        {
            return new FiscalDataAccess(installAttributes, logger).GetDesktop();
        }

        public void SaveDesktopConfig(FiscalDesktop companyConfiguration)
        {
            new FiscalDataAccess(installAttributes, logger).UpdateDesktop(companyConfiguration);
        }

        public FiscalNfce GetNfceConfig()
        {
            return new FiscalDataAccess(installAttributes, logger).GetNfce();
        }

        public void SaveNfceConfig(FiscalNfce companyConfiguration)
        {
            new FiscalDataAccess(installAttributes, logger).UpdateNfce(companyConfiguration);
        }
        
        public List<FiscalInvoiceDownloadAllowed> GetInvoiceDownloadAllowed()
        {
            return new FiscalDataAccess(installAttributes, logger).GetInvoiceDownloadAllowed();
        }
        
        public FiscalNfe GetNfeConfig()
        {
            return new FiscalDataAccess(installAttributes, logger).GetNfe();
        }

        public void SaveNfeConfig(FiscalNfe companyConfiguration)
        {
            new FiscalDataAccess(installAttributes, logger).UpdateNfe(companyConfiguration);
        }

        /// <summary>
        /// Rejects an invoice number and series already held by another invoice, then stores the
        /// number on the requested invoice. For example, with requestInvoiceID 10: a CheckExists
        /// result of 0 or 10 passes, while 7 throws. With requestInvoiceID 0, any existing match
        /// throws and no update runs.
        /// </summary>
        public void CheckAndUpdateInvoiceNumber(Invoice invoice, int requestInvoiceID)
        {
            var invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            int nfeId = invoiceBusiness.CheckExists(invoice);
            string invoiceModelDescription = ((InvoiceModelEnum) invoice.InvoiceModel).GetDescription();

            if (nfeId != 0 && nfeId != requestInvoiceID)
            {
                // The message begins with ".\r\n" and names the invoice model. It mentions
                // homologation when InHomologation is true; a null value counts as false.
                throw new InvalidOperationException($"" +
                                                    $"{(invoice.InHomologation.GetValueOrDefault() ? $".\r\n Já existe uma {invoiceModelDescription} em Homologação com esse numero e serie." : $".\r\n Já existe uma {invoiceModelDescription} com esse numero e serie.")}");
            }
            if (requestInvoiceID != 0)
            {
                // InvoiceNumber is cast to int and the series is passed as a string.
                invoiceBusiness.UpdateInvoiceNumber(requestInvoiceID, (int) invoice.InvoiceNumber, invoice.InvoiceSerie.ToString()); 
            }
        }

        public FiscalCte GetCteConfig()
        {
            var fiscalDataAccess = new FiscalDataAccess(installAttributes, logger);
            return fiscalDataAccess.GetCte();
        }

        public void SaveCteConfig(FiscalCte companyConfiguration)
        {
            var fiscalDataAccess = new FiscalDataAccess(installAttributes, logger);
            // The stored CT-e config is read before the save. If it already has emission, UseCte
            // is forced to true whatever value the caller sent.
            if (fiscalDataAccess.GetCte().HasCteEmission)
            {
                companyConfiguration.UseCte = true;
            }

            fiscalDataAccess.UpdateCte(companyConfiguration);
        }
        
        /// <summary>
        /// City is replaced with the city found by the IBGE code of the company's fiscal address.
        /// Without such an address, City stays as the data access returned it.
        /// </summary>
        public FiscalNfse GetNfseConfig()
        {
            var nfseConfig = new FiscalDataAccess(installAttributes, logger).GetNfseConfig();
            var fiscalAddress = new CompanyAddressBusiness(installAttributes, logger).Get(null, true);

            if (fiscalAddress != null)
            {
                nfseConfig.City = new LocationBusiness(installAttributes, logger).CityGet(null, fiscalAddress.CityIbgeCode);
            }

            return nfseConfig;
        }

        public void SaveNfseConfig(FiscalNfse config)
        {
            // The config is saved before registration, so a failed registration below throws after
            // the new settings are already stored.
            new FiscalDataAccess(installAttributes, logger).SaveNfseConfig(config);

            // Registration runs only for cities whose provider is GISS and only when a hosted
            // certificate is used.
            if (config.City != null && config.City.NFSeProviderType == (int)NFSeProviderTypeEnum.GISS && config.UseHostedCertificate)
            {
                ResponseInvoiceIssuerRegisterNFSeIssuer response = new InvoiceIssuerBusiness(installAttributes, logger).RegisterNFSeIssuer(config);
                if (response != null && !response.success)
                {
                    // A null response skips both the error and the credential save. A response
                    // with success false throws with the issuer's message, or with an empty text
                    // when that message is null.
                    throw new Exception("Problema com as configurações no servidor externo --- " + (response.errorMessage ?? ""));
                }
                if (response != null)
                {
                    // The token, empAK and cryptKey returned by the issuer are kept as the client
                    // configuration of the Migrate partner.
                    new Partners.Migrate.MigrateBusiness(installAttributes, logger).SaveClientConfiguration(new Models.Partners.Migrate.MigrateClientConfiguration { AccessToken = response.token, EmpAK = response.empAK, CryptKey = response.cryptKey });
                }
            }
        }

        public FiscalCfe GetCfeConfig()
        {
            FiscalCfe cfeConfig = new FiscalDataAccess(installAttributes, logger).GetCfe();

            // Any failure while generating leaves the signature empty. Because the default
            // returnEmptyWhenFail is false, GenerateCfeSignature logs the error before this catch
            // swallows it.
            if (string.IsNullOrEmpty(cfeConfig.CfeSignature))
            {
                try
                {
                    cfeConfig.CfeSignature = GenerateCfeSignature();
                }
                catch
                {
                    cfeConfig.CfeSignature = string.Empty;
                }
            }
            
            return cfeConfig;
        }

        public void SaveCfeConfig(FiscalCfe companyConfiguration)
        {
            new FiscalDataAccess(installAttributes, logger).UpdateCfe(companyConfiguration);
        }

        /// <summary>
        /// Signs a fixed-format key derived from the company CNPJ and returns the signature as
        /// base64. With returnEmptyWhenFail false, errors are logged and rethrown wrapped.
        /// </summary>
        public string GenerateCfeSignature(bool returnEmptyWhenFail = false)
        {
            try
            {
                CompanyConfiguration companyConfiguration = new CompanyConfigurationBusiness(installAttributes, logger).Get(1, false);
                string cnpj = companyConfiguration?.Cnpj;

                // A null configuration and an empty CNPJ fail in the same way, through the catch
                // below.
                if (string.IsNullOrEmpty(cnpj))
                {
                    throw new InvalidOperationException("Não foi possível resgatar o CNPJ da empresa. Verifique as configurações gerais da empresa e tente novamente.");
                }

                var certificate = Certificate.GetHttpsCertificate();
                // The key is 14 zeros followed by the CNPJ after RemoveSpecialCharacters. If that
                // yields "12345678000190", the key is "0000000000000012345678000190", 28
                // characters.
                var signatureKey = $"00000000000000{companyConfiguration.Cnpj.RemoveSpecialCharacters()}";
                var data = System.Text.Encoding.UTF8.GetBytes(signatureKey);

                var signedHashValue = new System.Security.Cryptography.RSACryptoServiceProvider();
                // The private key must be an RSACryptoServiceProvider. Any other key type causes
                // an invalid cast, which is handled by the catch below.
                var privateKey = (System.Security.Cryptography.RSACryptoServiceProvider)certificate.PrivateKey;
                // The new provider is loaded with the certificate's private key, first from its
                // exported parameters and then from its CSP blob, both including private parts.
                signedHashValue.ImportParameters(privateKey.ExportParameters(true));
                signedHashValue.ImportCspBlob(privateKey.ExportCspBlob(true));
                // RSACryptoServiceProvider.SignData hashes the UTF-8 bytes with SHA-256 and signs
                // them with PKCS#1 v1.5 padding.
                var signature = Convert.ToBase64String(signedHashValue.SignData(data, System.Security.Cryptography.CryptoConfig.CreateFromName("SHA256")));

                logger.WriteMessage("Assinatura CFe - Gerar", $" signatureKey: {signatureKey} / signature: {signature}", MethodBase.GetCurrentMethod());
                return signature;
            }
            catch (Exception e)
            {
                // In the returnEmptyWhenFail case nothing is logged. Only the throwing path writes
                // the error.
                if (returnEmptyWhenFail)
                {
                    return string.Empty;
                }

                logger.WriteError(e, $"Assinatura CFe - {e.Message}", null, MethodBase.GetCurrentMethod());
                throw new Exception("Erro ao gerar assinatura do emissor CFe -- " + e.Message, e);
            }
        }
    }
}
