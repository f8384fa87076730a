/*
 * Wraps the partner banking API for PIX: it manages the account's PIX key, issues static and
 * dynamic QR-code charges, records them as partner transactions, and cancels or refunds them. Most
 * entry points load the account configuration through GetConfig or GetPixConfig, build a request
 * from its tax number and bank-account fields, call apiClient, and turn an unsuccessful response
 * into an exception. Key management runs from GetPixConfig into PixActivate and CheckPixConfig,
 * which persists the outcome with SaveConfig. QR codes are always re-read through PixGetById,
 * which turns the returned hash into a base64 QR image. Partner transactions are saved to the
 * database and also cached in Redis for ten minutes under keys built from bankingPrefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Models.Configuration;
using Newtonsoft.Json;

using RalsaZo.Utils;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;

namespace RalsaZo.Business.Partners.FitBank
{
    using PixKeyTypeEnum = RalsaZo.Models.Partners.FitBank.PixKeyTypeEnum;
    using Configuration = RalsaZo.Library.Configuration;
    public partial class FitBankBusiness
    {
        #region Get Status
        /// <summary>
        /// Maps each known billet status to a fixed uppercase label; any other enum value falls
        /// through to "UNKNOWN".
        /// </summary>
        private string GetBilletStatusName(BilletStatusEnum status)
        {
            switch (status)
            {
                case BilletStatusEnum.NOT_ISSUED:
                    return "NOT_ISSUED";
                case BilletStatusEnum.REGISTERED:
                    return "REGISTERED";
                case BilletStatusEnum.PAID:
                    return "PAID";
                case BilletStatusEnum.CANCELED:
                    // The returned label is spelled "CANCELLED" even though the enum member is
                    // CANCELED.
                    return "CANCELLED";
                default:
                    return "UNKNOWN";
            }
        }
        #endregion
        #region Pix Key
        /// <summary>
        /// Returns a configuration that is ready for PIX operations, and throws if the account is
        /// missing or PIX is switched off. When PIX is active but has no key yet, it runs
        /// PixActivate(true) and reloads the configuration, so callers get the key saved by that
        /// step.
        /// </summary>
        private UserConfig GetPixConfig()
        {
            UserConfig userConfig = GetConfig();
            if (userConfig == null) throw new Exception("Conta referenciada inexistente");

            if (userConfig.PixConfig?.Active != true) throw new Exception("PIX inátivo para esta conta, verifique as configurações");
            if (userConfig.PixConfig.Key == null)
            {
                // PixActivate persists through SaveConfig, so the in-memory userConfig is out of
                // date afterwards and must be fetched again on the next line.
                PixActivate(true);
                userConfig = GetConfig();
            }
            return userConfig;
        }

        /// <summary>
        /// Deactivation always saves. Activation saves only when Active changed or CheckPixConfig
        /// reports a change, so calling it again on an already-configured account writes nothing.
        /// </summary>
        public void PixActivate(bool active, bool recreatePixKey = false)
        {
            var userConfig = GetConfig();
            if (userConfig == null) throw new Exception("Conta referenciada inexistente");
            var hasAlteration = false;
            // Creates an empty PixConfig when none exists, so both branches below can set Active
            // without a null check.
            userConfig.PixConfig = userConfig.PixConfig ?? new PixConfig();
            if (!active)
            {
                //Desativar PIX
                userConfig.PixConfig.Active = false;
                SaveConfig(userConfig, "PixDeactivate");
                return;
            }

            if (userConfig.PixConfig.Active == false)
            {
                //ATIVAR PIX
                userConfig.PixConfig.Active = true;
                hasAlteration = true;
            }
            // CheckPixConfig is called even when Active was already true; OR-ing its result keeps
            // a change that was flagged earlier.
            hasAlteration = CheckPixConfig(userConfig, recreatePixKey) || hasAlteration;
            
            if (hasAlteration)
            {
                SaveConfig(userConfig, nameof(PixActivate));
            }
        }

        /// <summary>
        /// Sends the cancel request for the given key text under the account's tax number and
        /// returns the API response unchecked, so the caller must inspect its Success flag.
        /// </summary>
        public PixKeyCancelResponse PixKeyDelete(string keyText)
        {
            var userConfig = GetConfig();
            if (userConfig == null) throw new Exception("Conta referenciada inexistente");
            var request = new PixKeyCancelRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PixKey = keyText
            };
            return apiClient.PixKeyCancel(request);
        }

        /// <summary>
        /// Lists the account's PIX keys from the API and throws if the call fails. Passing
        /// returnActiveKey = false drops the key currently stored in PixConfig.
        /// </summary>
        public List<PixKeyData> PixKeyList(UserConfig userConfig = null, bool returnActiveKey = true)
        {
            userConfig = userConfig ?? GetConfig();
            if (userConfig == null) throw new Exception("Conta referenciada inexistente");
            var request = new PixKeyGetRequest()
            {
                TaxNumber = userConfig.TaxNumber
            };
            var response = apiClient.PixKeyGet(request);
            if (response?.Success != true) throw new Exception(GetApiErrorMessage("Erro ao listar chaves PIX", response));

            var resultKeys = response?.PixKeys ?? new List<PixKeyData>();

            if (returnActiveKey) return resultKeys;
            // When no key is configured the comparison is against "", so only entries with an
            // empty key text are removed.
            return resultKeys.Where(k => k.PixKey != (userConfig.PixConfig?.Key?.PixKey ?? "")).ToList();
        }

        /// <summary>
        /// Returns the stored PixConfig, but when PIX is inactive or has no key text it asks the
        /// API for the keys and adopts the last one with a non-empty value, marking PIX active. The
        /// change is made only on the in-memory object and is not saved here. A null PixConfig is
        /// returned as null.
        /// </summary>
        public PixConfig GetConfigPixKey(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            //Operador pode ter apagado a chave sem querer...
            if (userConfig.PixConfig != null)
            {
                if (!userConfig.PixConfig.Active || string.IsNullOrEmpty(userConfig.PixConfig?.Key?.PixKey))
                {
                    var request = new PixKeyGetRequest(){ TaxNumber = userConfig.TaxNumber };
                    var response = apiClient.PixKeyGet(request);
                    // An unsuccessful listing is not an error here: control falls through and the
                    // configuration is returned unchanged.
                    if (response.Success)
                    {
                        var pixKeys = response?.PixKeys ?? new List<PixKeyData>();
                        var pixActiveKey = pixKeys?.LastOrDefault(x => !string.IsNullOrEmpty(x.PixKey));
                        if (pixKeys?.Count > 0 && pixActiveKey != null)
                        {
                            userConfig.PixConfig.Active = true;
                            userConfig.PixConfig.Key = pixActiveKey;
                        }
                        return userConfig.PixConfig;
                    }
                }
            }
            return userConfig.PixConfig;
        }

        /// <summary>
        /// Looks up the receiving key's owner before a payment. It throws when the call fails or
        /// returns no Infos.
        /// </summary>
        public PixKeyGetInfosResponse PixCheckReceiverKey(PixKeyTypeEnum pixKeyType, string pixKeyValue, UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            var request = new PixKeyGetInfosRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PixKeyType = (int)pixKeyType,
                PixKey = pixKeyValue,
            };
            var response = apiClient.PixKeyGetInfos(request);
            if (response?.Success != true) throw new Exception(GetApiErrorMessage("Erro ao consultar Chave PIX", response));

            if (response.Infos == null) throw new Exception("Chave PIX não encontrada");

            // With a valid certificate, the receiver's tax number (trimmed, digits only) must
            // equal the account's own TaxNumber, so the match depends on TaxNumber being stored as
            // digits only.
            if (userConfig.InviteForm.HasValidCertificate && Text.GetNumericCharacters(response.Infos.ReceiverTaxNumber.Trim()) != userConfig.TaxNumber)
            {
                throw new Exception("Conta simplificada não pode fazer PIX para conta de outra titularidade.");
            }

            return response;
        }

        /// <summary>
        /// Creates a RANDOM key and tries to return the key object it produced. It returns null
        /// when the SPB account is missing or its four fields concatenate to blank. If creation
        /// fails it falls back to the last existing RANDOM key, and throws only when there is none.
        /// </summary>
        private PixKeyData PixKeyCreateInternal(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            if (userConfig?.AccountInfo?.SpbAccount == null) return null;
            // Example: Bank, BankBranch, BankAccount and BankAccountDigit all null or spaces gives
            // an empty trimmed string, so no request is sent.
            if ($"{userConfig?.AccountInfo?.SpbAccount?.Bank ?? ""}{userConfig?.AccountInfo?.SpbAccount?.BankBranch ?? ""}{userConfig?.AccountInfo?.SpbAccount?.BankAccount ?? ""}{userConfig?.AccountInfo?.SpbAccount?.BankAccountDigit ?? ""}".Trim() == string.Empty) return null;
            //Quais chaves já estão criadas?
            var pixKeyList = PixKeyList(userConfig, true)?.Where(k => k.PixKeyType == PixKeyTypeEnum.RANDOM)?.ToList();
            // Keeps the pre-creation listing of RANDOM keys; it serves both as the fallback on
            // failure and as the baseline for spotting the new key.
            var pixActiveKey = pixKeyList?.LastOrDefault(x => !string.IsNullOrEmpty(x.PixKey));
            var request = new PixKeyCreateRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PixKeyType = (int)PixKeyTypeEnum.RANDOM,
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit
            };

            var response = apiClient.PixKeyCreate(request);

            //NÃO TEVE SUCESSO
            if (!(response?.Success ?? false))
            {
                if (pixActiveKey == null) throw new Exception("Problemas ao criar Chave Pix para as transações RalsaZo");
                return pixActiveKey;
            }

            //Ufa esperar 4s, deu certo quando colocaram um sleep na Win.
            System.Threading.Thread.Sleep(4000);

            //Essa chave é nova?
            var pixListAfterCreation = PixKeyList(userConfig, true)?.Where(k => k.PixKeyType == PixKeyTypeEnum.RANDOM && k.PixKey != null)?.ToList();
            //Não retornou nada?
            if (pixListAfterCreation == null) return null;
            // After the four-second blocking sleep the keys are listed again, and the new keys are
            // those not in the earlier list by PixKeyData equality. If nothing new shows up, the
            // LastOrDefault below yields null.
            var newKeys = pixListAfterCreation.Except(pixKeyList);

            //Retornar a última chave
            return newKeys?.LastOrDefault(x => !string.IsNullOrEmpty(x.PixKey));
        }

        /// <summary>
        /// Same account validation as PixKeyCreateInternal, but it throws instead of returning null
        /// and discards the created key. Callers must list keys afterwards to learn its value.
        /// </summary>
        public void PixKeyCreate(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            if (userConfig?.AccountInfo?.SpbAccount == null) throw new Exception("Problemas ao criar Chave Pix");
            if ($"{userConfig?.AccountInfo?.SpbAccount?.Bank ?? ""}{userConfig?.AccountInfo?.SpbAccount?.BankBranch ?? ""}{userConfig?.AccountInfo?.SpbAccount?.BankAccount ?? ""}{userConfig?.AccountInfo?.SpbAccount?.BankAccountDigit ?? ""}".Trim() == string.Empty) throw new Exception("Problemas ao criar Chave Pix");
            var request = new PixKeyCreateRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PixKeyType = (int)PixKeyTypeEnum.RANDOM,
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit
            };

            var response = apiClient.PixKeyCreate(request);
            if (!(response?.Success ?? false)) throw new Exception("Problemas ao criar Chave Pix");
        }

        /// <summary>
        /// Any failure inside the try, including a creation that returns the same key text as the
        /// configured one, reaches the caller as the one generic exception. The original error is
        /// dropped.
        /// </summary>
        public void PixKeyRecreate(UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            try
            {
                var pixKey = PixKeyCreateInternal();
                if (pixKey == null || userConfig.PixConfig.Key.PixKey.Equals(pixKey.PixKey)) throw new Exception("Problemas ao recriar Chave Pix");
            }
            catch
            {
                throw new Exception("Problemas ao recriar Chave Pix");
            }
        }

        #endregion

        #region QRCode

        /// <summary>
        /// Fetches a generated QR code by its document number. It stamps the requested number onto
        /// the result and replaces HashCode with its base64-decoded form when present. It then
        /// renders that text as a 160x160 QR image into QRCodeBase64.
        /// </summary>
        private PixQRCodeInfos PixGetById(int documentNumber, UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetPixConfig();
            var request = new PixGetQRCodeByIdRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                DocumentNumber = documentNumber
            };
            var response = apiClient.PixGetQRCodeById(request);
            if (response?.Success != true) throw new Exception(GetApiErrorMessage("Erro ao consular PIX", response));
            if (response.GetPixQRCodeByIdInfo == null) throw new Exception(GetApiErrorMessage("Erro ao consular PIX", response));
            response.GetPixQRCodeByIdInfo.DocumentNumber = documentNumber;
            if (!string.IsNullOrEmpty(response.GetPixQRCodeByIdInfo.HashCode))
            {
                response.GetPixQRCodeByIdInfo.HashCode = RalsaZo.Library.Parser.FromBase64(response.GetPixQRCodeByIdInfo.HashCode, false);
            }
            response.GetPixQRCodeByIdInfo.QRCodeBase64 = RalsaZo.Utils.BarcodeHelper.GetBase64QRcode(response.GetPixQRCodeByIdInfo.HashCode, 160, 160);
            return response.GetPixQRCodeByIdInfo;
        }

        /// <summary>
        /// Static charge: uses the configured key and a fresh GUID as identifier on each call, then
        /// re-reads the code through PixGetById to get the decoded hash and image. Bank fields come
        /// from AccountInfo itself, while the dynamic variant uses AccountInfo.SpbAccount.
        /// </summary>
        public PixQRCodeInfos PixQrCodeStatic(decimal documentValue, string additionalInformations = null)
        {
            var userConfig = GetPixConfig();

            var request = new PixGenerateStaticQRCodeRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PrincipalValue = documentValue,
                PixKey = userConfig.PixConfig.Key.PixKey,
                Address = GetCompayAddres(),
                AdditionalData = additionalInformations,
                Bank = userConfig.AccountInfo.Bank,
                BankBranch = userConfig.AccountInfo.BankBranch,
                BankAccount = userConfig.AccountInfo.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.BankAccountDigit,
                TransactionPurpose = 0,
                Identifier = System.Guid.NewGuid().ToString()
            };
            var response = apiClient.PixGenerateStaticQRCode(request);
            if (response?.Success != true) throw new Exception(GetApiErrorMessage("Erro ao gerar PIX QRCode Estatico", response));
            return PixGetById(response.DocumentNumber, userConfig);
        }

        /// <summary>
        /// Persists a static QR code as a partner transaction and caches it. A non-numeric or empty
        /// transactionID leaves the numeric id at 0, because TryParse writes 0 on failure.
        /// </summary>
        public PartnerTransaction PixQrCodeStaticCreatePartnerTransactionFromResponse(PixQRCodeInfos pixResponse, string transactionID, PartnerTransactionOriginEnum originID)
        {
            var posInstallmentID = 0;
            if (!string.IsNullOrEmpty(transactionID)) int.TryParse(transactionID, out posInstallmentID);

            var partnerTransaction = new PartnerTransaction();

            partnerTransaction.PartnerID = PartnersEnum.FitBank;
            partnerTransaction.TransactionID = transactionID;
            // The {0} is a literal zero, so document 12345 is stored as "12345§0". PixQrCodeCancel
            // reads that suffix to cancel locally without a refund.
            partnerTransaction.ExternalReference = $"{pixResponse.DocumentNumber.ToString()}§{0}";
            partnerTransaction.PosInstallmentID = 0;
            partnerTransaction.SaleOrderPaymentID = 0;
            partnerTransaction.WorkOrderInstallmentID = 0;
            // Only the id field that matches the origin receives the parsed number. PosInstallment
            // and WorkOrderInstallment have their own fields, and every other origin goes to
            // SaleOrderPaymentID.
            switch (originID)
            {
                case PartnerTransactionOriginEnum.PosInstallment:
                    partnerTransaction.PosInstallmentID = posInstallmentID;
                    break;
                case PartnerTransactionOriginEnum.WorkOrderInstallment:
                    partnerTransaction.WorkOrderInstallmentID = posInstallmentID;
                    break;
                default:
                    partnerTransaction.SaleOrderPaymentID = posInstallmentID;
                    break;
            }
            partnerTransaction.QRCode = pixResponse.QRCodeBase64;
            partnerTransaction.JsonResponse = JsonHelper.Serialize(pixResponse, false, false, false);
            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);

            //Grava para facilitar RalsaZo
            var cacheKey = $"{bankingPrefix}qrcode-static-{partnerTransaction.TransactionID}";
            // The cache entry lives ten minutes; PixQrCodeStaticGetStatus reads the same key, so
            // status lookups are served from the cache and not from the database.
            RedisHelper.SetCache(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));

            return partnerTransaction;
        }

        public PartnerTransaction PixQrCodeStaticGetStatus(string transactionID)
        {
            var cacheKey = $"{bankingPrefix}qrcode-static-{transactionID}";
            return RedisHelper.GetCache<PartnerTransaction>(logger, cacheKey);
        }

        /// <summary>
        /// Fills the template's [QrCodeBase64] placeholder and toggles the "by-free" and "by"
        /// blocks by rewriting their inline style attributes. It returns either the HTML or the
        /// result of uploading a rendered PDF to S3.
        /// </summary>
        public string PixQrCodeStaticGetPrintable(string QrCodeBase64, bool returnHtml)
        {
            var htmlPDF = Application.GetHtmlTemplate("StaticQrCode.html", installAttributes.SourceId);

            htmlPDF = htmlPDF.Replace("[QrCodeBase64]", QrCodeBase64);

            var isRalsaZoProduct = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.RalsaZo);
            var isRalsaZoProPlus = new InstallSummaryInfoBusiness(installAttributes, logger).HasRalsaZoProductSignature(Models.UpStore.UpStoreEnum.ProUpPlus);
            var isWhiteLabel = installAttributes.IsWhiteLabel;

            if (isRalsaZoProduct || isRalsaZoProPlus)
            {
                // These replacements match the exact attribute text, so they only take effect if
                // the template writes those class/style pairs literally.
                htmlPDF = htmlPDF.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlPDF = htmlPDF.Replace("class=\"by\" style=\"display: none;", "class=\"by\" style=\"");
            }
            // Runs after the product check, so a white-label install hides both blocks even when
            // it also has a product signature.
            if (isWhiteLabel)
            {
                htmlPDF = htmlPDF.Replace("class=\"by-free\" style=\"", "class=\"by-free\" style=\"display: none;");
                htmlPDF = htmlPDF.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display: none;");
            }

            if (returnHtml)
            {
                return htmlPDF;
            }
            else
            {
                var companyConfig = new RalsaZo.DataAccess.Configuration.CompanyConfigurationDataAccess(installAttributes, logger).Get();

                // Ticks make the name unique. Below, it is lower-cased with hyphens and the ticks
                // are appended again before the extension, e.g.
                // "qrcode-estatico-<ticks>-<ticks>.pdf".
                var pdfName = $"QRCODE Estatico {DateTime.Now.Ticks.ToString()}";

                // Paper size comes from the company's DefaultPrintFormat cast to PaperSizeEnum.
                // The numeric arguments are passed to PDF.HtmlToPdf unchanged.
                var byteReceipt = PDF.HtmlToPdf(htmlPDF, pdfName, null, 14, 14, 3.5, 3.5, (Models.Common.Enums.PaperSizeEnum)companyConfig.DefaultPrintFormat);
                var extension = "pdf";
                pdfName = pdfName.ToLower().Replace(' ', '-');
                return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.BillingDocument, installAttributes.ClientId, string.Format("{0}-{1}.{2}", pdfName, DateTime.Now.Ticks, extension), byteReceipt);
            }
        }

        /// <summary>
        /// Standalone charge: creates a financial event due on dueDate, or now when none is given,
        /// then issues a dynamic QR code whose identifier ties it to that event.
        /// </summary>
        public PixQRCodeInfos PixInDynamic(decimal documentValue, string additionalInformations,
            DateTime? dueDate,
            DateTime? expirationDate)
        {
            var eventDueDate = dueDate ?? installAttributes.GetNow();
            var financialsEvent = CreateEvent(eventDueDate, documentValue, $"Pix Cobrança Avulso - { PartnersEnum.FitBank}", true, "", 0); 

            return PixQrCodeDynamic(documentValue, additionalInformations, dueDate, expirationDate, "event", financialsEvent.EventID.ToString());
        }

        /// <summary>
        /// Dynamic charge tied to an entity and id through GetIdentifier. Without an expiration
        /// date it expires 50 minutes from the install's current time, sent as dd/MM/yyyy HH:mm:ss.
        /// The same text goes into both AdditionalData and PayerRequest.
        /// </summary>
        public PixQRCodeInfos PixQrCodeDynamic(decimal documentValue, string additionalInformations,
            DateTime? dueDate,
            DateTime? expirationDate, string entity, string id)
        {
            var userConfig = GetPixConfig();

            if (expirationDate == null) expirationDate = installAttributes.GetNow().AddMinutes(50);
            var request = new PixGenerateDynamicQRCodeRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PrincipalValue = documentValue,
                PixKey = userConfig.PixConfig.Key.PixKey,
                ExpirationDate = expirationDate.Value.ToString("dd/MM/yyyy HH:mm:ss"),
                Address = GetCompayAddres(),
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit,
                ChangeType = 0,
                AdditionalData = new List<PixAdditionalData>()
                {
                    new PixAdditionalData()
                    {
                        Name = "Observação",
                        Value = additionalInformations
                    }
                },
                PayerRequest = additionalInformations,
                TransactionPurpose = 0,
                TransactionValue = documentValue,
                AgentModality = 1,
                TransactionChangeType = 0,
                Identifier = GetIdentifier("pix", entity, id)
            };
            
            // As with the static charge, the returned document number is used only to re-read the
            // full code through PixGetById.
            var response = apiClient.PixGenerateDynamicQRCode(request);
            if (response?.Success != true) throw new Exception(GetApiErrorMessage("Erro ao gerar PIX QRCode Dinamico", response));
            return PixGetById(response.DocumentNumber, userConfig);
        }

        /// <summary>
        /// Same result as the static variant: same ExternalReference format and same id routing.
        /// The record is cached under a "qrcode-dynamic" key instead.
        /// </summary>
        public PartnerTransaction PixQrCodeDynamicCreatePartnerTransactionFromResponse(PixQRCodeInfos pixResponse, string transactionID, PartnerTransactionOriginEnum originID)
        {
            var posInstallmentID = 0;
            if (!string.IsNullOrEmpty(transactionID)) int.TryParse(transactionID, out posInstallmentID);

            var partnerTransaction = new PartnerTransaction();

            partnerTransaction.PartnerID = PartnersEnum.FitBank;
            partnerTransaction.TransactionID = transactionID;
            partnerTransaction.ExternalReference = $"{pixResponse.DocumentNumber.ToString()}§{0}";
            // As in the static variant, WorkOrderInstallment ids go to WorkOrderInstallmentID and
            // any other non-PosInstallment origin lands in SaleOrderPaymentID.
            partnerTransaction.PosInstallmentID = originID == PartnerTransactionOriginEnum.PosInstallment ? posInstallmentID : 0;
            partnerTransaction.WorkOrderInstallmentID = originID == PartnerTransactionOriginEnum.WorkOrderInstallment ? posInstallmentID : 0;
            partnerTransaction.SaleOrderPaymentID = originID != PartnerTransactionOriginEnum.PosInstallment && originID != PartnerTransactionOriginEnum.WorkOrderInstallment ? posInstallmentID : 0;
            partnerTransaction.QRCode = pixResponse.QRCodeBase64;
            partnerTransaction.JsonResponse = JsonHelper.Serialize(pixResponse, false, false, false);
            new PartnerTransactionDataAccess(installAttributes, logger).Save(partnerTransaction);

            //Grava para facilitar RalsaZo
            var cacheKey = $"{bankingPrefix}qrcode-dynamic-{partnerTransaction.TransactionID}";
            RedisHelper.SetCache(logger, cacheKey, partnerTransaction, TimeSpan.FromMinutes(10));

            return partnerTransaction;
        }

        /// <summary>
        /// Reads only the Redis entry written by
        /// PixQrCodeDynamicCreatePartnerTransactionFromResponse, so it has nothing to find once the
        /// ten minutes have passed.
        /// </summary>
        public PartnerTransaction PixQrCodeDynamicGetStatus(string transactionID)
        {
            var cacheKey = $"{bankingPrefix}qrcode-dynamic-{transactionID}";
            return RedisHelper.GetCache<PartnerTransaction>(logger, cacheKey);
        }
        /// <summary>
        /// Cancels each transaction id independently and collects failures as messages instead of
        /// stopping. It returns the first cancelled transaction with all failure messages in its
        /// Document, and throws only when nothing was cancelled.
        /// </summary>
        public PartnerTransaction PixQrCodeCancel(List<string> transactionIdList)
        {
            var cancelResponseList = new List<PartnerTransaction>();
            var errorMessages = new List<string>();
            var resultMessage = string.Empty;
            var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            // GetPixConfig runs before the loop, so an inactive PIX configuration makes the whole
            // batch throw before any transaction is touched.
            var userConfig = GetPixConfig();
            transactionIdList.ForEach(transactionID => {
                var currentPartnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.FitBank, transactionID);
                if (currentPartnerTransaction == null)
                {
                    errorMessages.Add($"Transação não encontrada - {transactionID}");
                    return;
                }
                //Se não foi pago pode simplesmente marcar como cancelado....Antigo PIX Estatico não tem cancelamento.
                if (!currentPartnerTransaction.IsPayed || currentPartnerTransaction.ExternalReference.EndsWith("§0"))
                {
                    // Unpaid transactions, and references ending in "§0" (the form written by both
                    // create methods here), are cancelled in the database only, with no API call.
                    cancelResponseList.Add(partnerTransactionBusiness.Cancel(currentPartnerTransaction));
                    return;
                }

                //Já foi pago, precisa cancelar na FitBank.
                if (PixInCancel(currentPartnerTransaction.ExternalReference, userConfig)) cancelResponseList.Add(partnerTransactionBusiness.Cancel(currentPartnerTransaction));
                else errorMessages.Add($"Transação não cancelada - {transactionID}");

            });

            // Messages are joined with commas after a fixed header line, so the caller sees every
            // id that was not found or not cancelled.
            if (errorMessages.Count > 0)
            {
                resultMessage = string.Format("Algumas transações não foram canceladas. Verifique seu extrato.\r\n{0}", string.Join(",", errorMessages.ToArray()));
            }

            // Only entries that come back with IsCanceled set are returned, so a Cancel call that
            // leaves it false counts as neither success nor error message.
            var returnCancel = cancelResponseList.FirstOrDefault(x => x.IsCanceled);
            if (returnCancel != null)
            {
                returnCancel.Document = resultMessage;
                return returnCancel;
            }

            throw new Exception(string.IsNullOrEmpty(resultMessage) ? "Problemas ao realizar cancelamento." : resultMessage);
        }

        /// <summary>
        /// Expects a reference "documentNumber§otherNumber". The first part re-reads the QR code,
        /// and the second becomes the refund's DocumentNumber. A reference without "§" or with
        /// non-numeric parts throws, from the index or from int.Parse. Success is true only when
        /// the API answers with Success.
        /// </summary>
        public bool PixInCancel(string transactionID, UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();
            var transactionData = transactionID.Split('§');
            var documentNumber = transactionData[0];
            var thisUserDocumentNumber = transactionData[1];
            var pixInfoResult = PixGetById(int.Parse(documentNumber), userConfig);
            // The refund amount takes the digits of the QR code's PrincipalValue as cents, so
            // digits 1250 become 12.50. The original Identifier is reused so the refund refers to
            // the same charge.
            var request = new PixInRefundGenerateRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                DocumentNumber = int.Parse(thisUserDocumentNumber),
                RefundValue = long.Parse(Application.OnlyNumbers(pixInfoResult.PrincipalValue)) / 100m,
                Bank = userConfig.AccountInfo.SpbAccount.Bank, 
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit,
                Identifier = pixInfoResult.Identifier
            };
            var response = apiClient.PixInRefundGenerate(request);            
            return response?.Success ?? false;
        }

        #endregion
    }
}
