/*
 * Drives the partner's certificate flow for the current client: get a voucher, track its status,
 * send an issue request, then install the issued certificate into the fiscal configuration. All
 * the state lives in one partner transaction record, whose JsonResponse holds a serialized
 * CertificateInfo. Every public Upstore method follows the same pattern: it loads the record
 * through UpstoreLoadBaseData, changes CertificateInfo, re-serializes it into JsonResponse, saves
 * it with SetJsonResponse, and reloads. Loading can also update the record itself, either by
 * refreshing a pending voucher or by configuring a newly issued certificate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Partners.Welvanor;
using RalsaZo.Business.Person;
using RalsaZo.Business.UpStore;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Welvanor;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    public class WelvanorBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// One voucher API client, created with the logger, serves all voucher calls. The issuer
        /// client, by contrast, is created anew for each issue call.
        /// </summary>
        private readonly WelvanorApiClient apiClient;
        public WelvanorBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.apiClient = new WelvanorApiClient(this.logger);
        }

        public GetVoucherResponse GetVoucher(string upstoreOrderId, string companyOfficialName, string companyCnpj, bool restrictToCompany = true)
        {
            return apiClient.GetVoucher(upstoreOrderId, companyOfficialName, companyCnpj, restrictToCompany);
        }

        public GetVoucherStatusResponse GetVoucherStatus(string voucher)
        {
            return apiClient.GetVoucherStatus(voucher);
        }

        public CreateVoucherResponse CreateVoucher(string upstoreOrderId, string companyOfficialName, string companyCnpj, bool restrictToCompany = true)
        {
            return apiClient.CreateVoucher(upstoreOrderId, companyOfficialName, companyCnpj, restrictToCompany);
        }

        /// <summary>
        /// Builds the issue request from the raw credentials and sends it through a new
        /// WelvanorIssuerApiClient. The response is returned as is, and nothing is persisted here.
        /// </summary>
        public IssueResponse IssueCertificate(string userName, string password)
        {
            var request = new IssueRequest()
            {
                Username = userName,
                Password = password
            };
            WelvanorIssuerApiClient welvanorIssuerApiClient = new WelvanorIssuerApiClient(logger);
            IssueResponse issueResponse = welvanorIssuerApiClient.IssueCertificate(request);
            return issueResponse;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the last order transaction ID.
        /// </summary>
        public UpstoreBaseData UpstoreLoadBaseData(int upstoreOrderId, bool keepIssueRequestInfo = false)
        {
            string lastOrderTransaction;

            return UpstoreLoadBaseData(upstoreOrderId, out lastOrderTransaction, keepIssueRequestInfo);
        }

        /// <summary>
        /// The record is found through the last order transaction of the HealthEshop store, not
        /// through upstoreOrderId. upstoreOrderId only seeds the returned object. The result is
        /// null when no matching record exists.
        /// </summary>
        public UpstoreBaseData UpstoreLoadBaseData(int upstoreOrderId, out string lastOrderTransaction, bool keepIssueRequestInfo = false)
        {
            var upstoreBusiness = new RalsaZo.Business.UpStore.UpStoreBusiness(installAttributes, logger);

            lastOrderTransaction = upstoreBusiness.LastOrderTransactionIDGet((int)UpStore.UpStoreBusiness.UpstoreEshop.HealthEshop);

            PartnerTransaction partnerTransaction = new PartnerTransactionDataAccess(installAttributes, logger).GetByLastOrderTransaction(PartnersEnum.Welvanor, lastOrderTransaction);

            UpstoreBaseData baseData = partnerTransaction != null ? new UpstoreBaseData(upstoreOrderId)
            {
                PartnerTransactionID = partnerTransaction.PartnerTransactionID,
                TransactionID = partnerTransaction.TransactionID,
                PartnerID = partnerTransaction.PartnerID,
                JsonResponse = partnerTransaction.JsonResponse
            } : null;

            if (baseData != null)
            {
                // Deserializing may call ConfigureCertificate, which saves and reloads the record.
                // Because of that, this step must run before the masking and voucher checks below.
                UpstoreBaseDataLoadCertificateInfo(baseData);
            }

            // Unless keepIssueRequestInfo is set, the stored credentials are masked in the
            // returned object. The username becomes num_cert followed by cpfcnpjCert (for example
            // "123" and "456" give "123456"), and the password is nulled. If either voucher field
            // is empty, both credentials are nulled.
            if (baseData != null && baseData.CertificateInfo != null && baseData.CertificateInfo.IssueInfo != null && baseData.CertificateInfo.IssueInfo.Request != null && !keepIssueRequestInfo)
            {
                if (baseData != null && baseData.CertificateInfo.VoucherInfo != null && !string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.num_cert) && !string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.cpfcnpjCert))
                {
                    baseData.CertificateInfo.IssueInfo.Request.Username = baseData.CertificateInfo.VoucherInfo.num_cert + baseData.CertificateInfo.VoucherInfo.cpfcnpjCert;
                    baseData.CertificateInfo.IssueInfo.Request.Password = null;
                }
                else
                {
                    baseData.CertificateInfo.IssueInfo.Request.Username = null;
                    baseData.CertificateInfo.IssueInfo.Request.Password = null;
                }
            }

            // A voucher with situacao "2" and no dataEmissao is still pending, so its status is
            // fetched again and the record is updated on every load until an emission date
            // appears.
            if (baseData != null && baseData.CertificateInfo.VoucherInfo != null && baseData.CertificateInfo.VoucherInfo.situacao == "2" && string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.dataEmissao))
            {
                var voucherStatus = GetVoucherStatus(baseData.CertificateInfo.VoucherInfo.voucher);

                // When the API reports the voucher as not found, the stored data is returned
                // without overwriting VoucherInfo.
                if (!string.IsNullOrEmpty(voucherStatus.mensagem) && voucherStatus.mensagem.Contains("Voucher não encontrado."))
                {
                    return baseData;
                }

                baseData.CertificateInfo.VoucherInfo = voucherStatus;
                baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);
                new PartnerTransactionDataAccess(installAttributes, logger).SetJsonResponse(baseData.PartnerTransactionID, baseData.JsonResponse);
            }

            return baseData;
        }

        /// <summary>
        /// An empty JsonResponse leaves CertificateInfo null. Otherwise the record is deserialized,
        /// and a successful issue response whose request is not yet marked Configured triggers
        /// certificate installation.
        /// </summary>
        private void UpstoreBaseDataLoadCertificateInfo(UpstoreBaseData baseData)
        {
            if (string.IsNullOrEmpty(baseData.JsonResponse))
            {
                baseData.CertificateInfo = null;
            }
            else
            {
                baseData.CertificateInfo = JsonHelper.Deserialize<CertificateInfo>(baseData.JsonResponse);

                if (baseData.CertificateInfo != null && baseData.CertificateInfo.IssueInfo != null && baseData.CertificateInfo.IssueInfo.Response != null && baseData.CertificateInfo.IssueInfo.Response.code == (int)WelvanorIssuerApiClient.IssueResposeCode.Success && baseData.CertificateInfo.IssueInfo.Request != null)
                {
                    if (!baseData.CertificateInfo.IssueInfo.Request.Configured.HasValue || !baseData.CertificateInfo.IssueInfo.Request.Configured.Value)
                    {
                        ConfigureCertificate(baseData);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the existing voucher after a status refresh, or creates a new one. Creating one
        /// needs valid company data and a certificate seed.
        /// </summary>
        public UpstoreBaseData UpstoreGetVoucher(int upstoreOrderId)
        {
            string lastOrderTransaction;

            UpstoreBaseData baseData = UpstoreLoadBaseData(upstoreOrderId, out lastOrderTransaction);

            if (baseData == null)
            {
                baseData = new UpstoreBaseData(upstoreOrderId);
            }

            if (baseData.CertificateInfo == null)
            {
                baseData.CertificateInfo = new CertificateInfo();
            }

            // A stored voucher with a saved transaction (ID above zero) is only refreshed, so
            // repeated calls never request a second voucher.
            if (baseData.CertificateInfo.VoucherInfo != null && !string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.voucher) && baseData.PartnerTransactionID > 0)
            {
                return UpstoreGetVoucherStatus(upstoreOrderId, baseData);
            }

            CompanyBusiness companyBusiness = new CompanyBusiness(installAttributes, logger);

            RalsaZo.Models.Person.Company company = companyBusiness.Get(false);

            // Each company check throws with a user-facing message. The order matters: missing
            // company, then empty name, then empty CNPJ, then an invalid CNPJ.
            if (company == null)
            {
                throw new Exception("Não foi possivel ler os dados da empresa.");
            }
            if (string.IsNullOrEmpty(company.Name))
            {
                throw new Exception("Razão Social inválida, verifique as configurações da empresa.");
            }
            if (string.IsNullOrEmpty(company.CNPJ))
            {
                throw new Exception("CNPJ não informado, verifique as configurações da empresa.");
            }
            if (!Validation.IsCnpj(company.CNPJ))
            {
                throw new Exception("CNPJ inválido, verifique as configurações da empresa.");
            }

            // The certificate seed is the order ID sent to the partner. It is also saved as
            // ExternalReference.
            int certificateSeed = new UpStoreBusiness(installAttributes, logger).CertificateSeedGet();

            // Only the digits of the CNPJ are sent, so "12.345.678/0001-90" becomes
            // "12345678000190".
            CreateVoucherResponse response = CreateVoucher(certificateSeed.ToString(), company.Name, Text.GetNumericCharacters(company.CNPJ));

            if (response == null || string.IsNullOrEmpty(response.voucher))
            {
                throw new Exception("Problemas ao obter voucher. Tente novamente mais tarde");
            }

            // Only status, voucher, mensagem and hmac are copied from the creation response. The
            // remaining status fields fill in on later refreshes.
            baseData.CertificateInfo.VoucherInfo = new GetVoucherStatusResponse()
            {
                status = response.status,
                voucher = response.voucher,
                mensagem = response.mensagem,
                hmac = response.hmac
            };

            baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);

            baseData.TransactionID = upstoreOrderId.ToString();
            baseData.PartnerID = PartnersEnum.Welvanor;
            baseData.PaymentExternalCode = lastOrderTransaction;
            baseData.ExternalReference = certificateSeed.ToString();

            // The new record links the partner to this order: TransactionID is the order ID, and
            // PaymentExternalCode is the last order transaction used for lookups.
            new PartnerTransactionDataAccess(installAttributes, logger).Save(baseData);

            // The reload returns the saved state and runs the load-time checks on it.
            return UpstoreLoadBaseData(upstoreOrderId);
        }

        /// <summary>
        /// With no baseData given, this loads the record. If nothing has been saved yet, it falls
        /// back to UpstoreGetVoucher, which creates a voucher. A caller that passes baseData must
        /// supply one whose CertificateInfo.VoucherInfo is set.
        /// </summary>
        public UpstoreBaseData UpstoreGetVoucherStatus(int upstoreOrderId, UpstoreBaseData baseData = null)
        {
            if (baseData == null)
            {
                baseData = UpstoreLoadBaseData(upstoreOrderId);
                if (baseData == null || baseData.PartnerTransactionID <= 0)
                {
                    return UpstoreGetVoucher(upstoreOrderId);
                }
            }

            GetVoucherStatusResponse voucherStatus = GetVoucherStatus(baseData.CertificateInfo.VoucherInfo.voucher);

            baseData.CertificateInfo.VoucherInfo = voucherStatus;
            baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);
            new PartnerTransactionDataAccess(installAttributes, logger).SetJsonResponse(baseData.PartnerTransactionID, baseData.JsonResponse);

            return UpstoreLoadBaseData(upstoreOrderId);
        }

        /// <summary>
        /// Needs an existing voucher. issueRequestInfo is Base64 text of the form
        /// "username:password", which is decoded and sent to the issuer; the request and response
        /// are then stored together.
        /// </summary>
        public UpstoreBaseData UpstoreIssueCertificate(int upstoreOrderId, string issueRequestInfo)
        {
            UpstoreBaseData baseData = UpstoreLoadBaseData(upstoreOrderId);

            if (baseData == null || baseData.CertificateInfo == null || baseData.CertificateInfo.VoucherInfo == null || string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.voucher))
            {
                throw new Exception("Voucher não encontrado para a empresa.");
            }

            if (baseData.CertificateInfo.IssueInfo == null)
            {
                baseData.CertificateInfo.IssueInfo = new IssueInfo();
            }

            // The text is split at the first colon only, so "user:pa:ss" gives "user" and "pa:ss".
            // Text with no colon yields a single part, and reading index 1 then throws.
            string[] issueRequestInfoParts = Parser.FromBase64(issueRequestInfo, false).Split(new char[] { ':' }, 2);

            baseData.CertificateInfo.IssueInfo.Request = new IssueRequest()
            {
                Username = issueRequestInfoParts[0],
                Password = issueRequestInfoParts[1],
                RequestDate = DateTime.Now
            };
            baseData.CertificateInfo.IssueInfo.Response = IssueCertificate(baseData.CertificateInfo.IssueInfo.Request.Username, baseData.CertificateInfo.IssueInfo.Request.Password);

            baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);
            new PartnerTransactionDataAccess(installAttributes, logger).SetJsonResponse(baseData.PartnerTransactionID, baseData.JsonResponse);

            return UpstoreLoadBaseData(upstoreOrderId);
        }

        /// <summary>
        /// Resends the stored issue request to get the current issue state. This is why it loads
        /// with keepIssueRequestInfo set to true: the real credentials are needed, not the masked
        /// ones.
        /// </summary>
        public UpstoreBaseData UpstoreGetCertificateStatus(int upstoreOrderId)
        {
            UpstoreBaseData baseData = UpstoreLoadBaseData(upstoreOrderId, true);

            if (baseData == null || baseData.CertificateInfo == null || baseData.CertificateInfo.VoucherInfo == null || string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.voucher))
            {
                throw new Exception("Voucher não encontrado para a empresa.");
            }

            // An issue request must already exist, with a request date and a response code above
            // zero. Otherwise this throws.
            if (baseData.CertificateInfo.IssueInfo == null || baseData.CertificateInfo.IssueInfo.Request == null || !baseData.CertificateInfo.IssueInfo.Request.RequestDate.HasValue || baseData.CertificateInfo.IssueInfo.Response == null || baseData.CertificateInfo.IssueInfo.Response.code <= 0)
            {
                throw new Exception("Requisição de emissão não encontrada.");
            }

            baseData.CertificateInfo.IssueInfo.Response = IssueCertificate(baseData.CertificateInfo.IssueInfo.Request.Username, baseData.CertificateInfo.IssueInfo.Request.Password);

            baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);
            new PartnerTransactionDataAccess(installAttributes, logger).SetJsonResponse(baseData.PartnerTransactionID, baseData.JsonResponse);

            return UpstoreLoadBaseData(upstoreOrderId);
        }

        /// <summary>
        /// Removes the stored issue request and response while keeping the voucher, so a new issue
        /// can be requested. The same preconditions apply as for the status check.
        /// </summary>
        public UpstoreBaseData UpstoreClearIssue(int upstoreOrderId)
        {
            UpstoreBaseData baseData = UpstoreLoadBaseData(upstoreOrderId);

            if (baseData == null || baseData.CertificateInfo == null || baseData.CertificateInfo.VoucherInfo == null || string.IsNullOrEmpty(baseData.CertificateInfo.VoucherInfo.voucher))
            {
                throw new Exception("Voucher não encontrado para a empresa.");
            }

            if (baseData.CertificateInfo.IssueInfo == null || baseData.CertificateInfo.IssueInfo.Request == null || !baseData.CertificateInfo.IssueInfo.Request.RequestDate.HasValue || baseData.CertificateInfo.IssueInfo.Response == null || baseData.CertificateInfo.IssueInfo.Response.code <= 0)
            {
                throw new Exception("Requisição de emissão não encontrada.");
            }

            baseData.CertificateInfo.IssueInfo.Request = null;
            baseData.CertificateInfo.IssueInfo.Response = null;

            baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);
            new PartnerTransactionDataAccess(installAttributes, logger).SetJsonResponse(baseData.PartnerTransactionID, baseData.JsonResponse);

            return UpstoreLoadBaseData(upstoreOrderId);
        }

        /// <summary>
        /// Copies the issued certificate from the temporary storage area into the certificate area
        /// and points the fiscal configuration at it. It then marks the request Configured so that
        /// later loads skip this step.
        /// </summary>
        private void ConfigureCertificate(UpstoreBaseData baseData)
        {
            try
            {
                FiscalBusiness fiscalBusiness = new FiscalBusiness(installAttributes, logger);

                RalsaZo.Models.Fiscal.Fiscal fiscalConfig = fiscalBusiness.GetFiscalConfig();

                // Response.detail is used as the key of the issued file in the temporary area. The
                // copy gets a new unique key of the form "<ClientId>-<guid>.pfx".
                byte[] certificateContent = AmazonHelper.DownloadByteArray(AmazonHelper.S3Places.TempNew, installAttributes.ClientId, baseData.CertificateInfo.IssueInfo.Response.detail);
                string fileKey = string.Format("{0}-{1}.pfx", installAttributes.ClientId, Guid.NewGuid().ToString());

                AmazonHelper.UploadByteArray(AmazonHelper.S3Places.Certificate, installAttributes.ClientId, fileKey, certificateContent);

                fiscalConfig.UseHostedCertificate = true;
                fiscalConfig.HostedCertificateFile = fileKey;
                // The certificate password is the one the user gave in the issue request, so this
                // step must run before the request fields are overwritten below.
                fiscalConfig.HostedCertificatePassword = baseData.CertificateInfo.IssueInfo.Request.Password;

                fiscalBusiness.SaveFiscalConfig(fiscalConfig);

                // The request credentials are replaced by fixed values, and Configured is set to
                // true. Once saved, these values stop the nested reload below, and any later load,
                // from calling this method again.
                baseData.CertificateInfo.IssueInfo.Request.Username = "a";
                baseData.CertificateInfo.IssueInfo.Request.Password = "a";
                baseData.CertificateInfo.IssueInfo.Request.RequestDate = DateTime.Now;
                baseData.CertificateInfo.IssueInfo.Request.Configured = true;
                baseData.CertificateInfo.IssueInfo.Response.code = (int)WelvanorIssuerApiClient.IssueResposeCode.Success;
                baseData.CertificateInfo.IssueInfo.Response.message = "Emissão concluída com sucesso";

                baseData.JsonResponse = JsonHelper.Serialize(baseData.CertificateInfo, false, false, false);
                new PartnerTransactionDataAccess(installAttributes, logger).SetJsonResponse(baseData.PartnerTransactionID, baseData.JsonResponse);

                baseData = UpstoreLoadBaseData(int.Parse(baseData.TransactionID));
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the load that called this method still
                // returns. If the failure happens before the save, the stored record keeps
                // Configured unset, and the next load tries the installation again.
                logger.WriteError(ex, "Welvanor - Erro ao configurar certificado emitido", ex.Message, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Downloads the certificate named in the fiscal configuration and returns it as a zip
        /// archive. The archive holds one entry with a random GUID name ending in ".pfx".
        /// </summary>
        public byte[] GetPfxZipFile()
        {
            FiscalBusiness fiscalBusiness = new FiscalBusiness(installAttributes, logger);
            RalsaZo.Models.Fiscal.Fiscal fiscalConfig = fiscalBusiness.GetFiscalConfig();

            byte[] certificateContent = AmazonHelper.DownloadByteArray(AmazonHelper.S3Places.Certificate, installAttributes.ClientId, fiscalConfig.HostedCertificateFile);
            string fileName = $"{Guid.NewGuid().ToString()}.pfx";

            return CompressionHelper.ZipByteArrays(new Dictionary<string, byte[]>()
            {
                {fileName, certificateContent }
            });
        }
    }
}
