/*
 * Wraps the bank's Pix proxy API for one account configuration: reading and listing Pix keys,
 * creating a random key, switching Pix on or off, generating a dynamic QR code and refunding a
 * received Pix. Each call builds a request from the account's tax number and SPB bank details,
 * sends it through a new FitBankApiProxy and, on the public calls, turns an unsuccessful response
 * into an Exception built by GetApiErrorMessage. Key creation lists the keys before and after the
 * create call to find the new one. QR generation first creates the charge and then reads it back
 * by document number, which is also how the refund finds its original value.
 */
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using FitBankModels = RalsaZo.Models.Partners.FitBank;
using RalsaZo.Erp.Interfaces.Logging;
using System.Threading;
using RalsaZo.Models;

namespace RalsaZo.Business.Partners.FitBank {
    using PixKeyTypeEnum = RalsaZo.Models.Partners.FitBank.PixKeyTypeEnum;
    public partial class FitBankBusiness {
        ///<sumary>
        /// Obter configuração de chave PIX em uso atualmente na Fitbank
        ///</sumary>
        public FitBankModels.PixConfig GetProxyConfigPixKey(FitBankModels.UserConfig userConfig = null) {
            // Falls back to the stored configuration when no account is passed, as
            // GetConfigPixKey does.
            userConfig = userConfig ?? GetConfig();
            // Only reached when a PixConfig exists but is inactive.
            if (!(userConfig.PixConfig is null) && !userConfig.PixConfig.Active) {
                // Only the tax number is sent, so the key list covers every key registered for
                // that taxpayer.
                var apiRequest = new PixKeyGetRequest() {
                    TaxNumber = userConfig.TaxNumber
                };
                var apiResponse = new FitBankApiProxy(installAttributes, logger, userConfig).PixKeyGet(apiRequest);

                // A failed lookup leaves the configuration inactive and does not throw.
                if (apiResponse.Success) {
                    var list = apiResponse?.PixKeys ?? new List<PixKeyData>();
                    // The last key in the returned order becomes the configured key; for keys [A,
                    // B] the config ends with Active = true and Key = B.
                    var last = list?.LastOrDefault();
                    if (list?.Count > 0) {
                        userConfig.PixConfig.Active = true;
                        userConfig.PixConfig.Key = last;
                    }
                }
            }
            // The change is made on the passed or loaded object only; nothing in this method saves
            // it.
            return userConfig.PixConfig;
        }

        /// <summary>
        /// With returnActiveKey false, the key equal to the configured one is left out: configured
        /// "abc" and listed [abc, def] gives [def]. With no configured key the comparison is
        /// against "", so only keys with an empty PixKey are dropped.
        /// </summary>
        public List<FitBankModels.PixKeyData> ProxyPixKeyList(FitBankModels.UserConfig userConfig = null, bool returnActiveKey = true) {
            if (userConfig == null) {
                throw new Exception("Conta referenciada inexistente");
            }

            var apiRequest = new PixKeyGetRequest() {
                TaxNumber = userConfig.TaxNumber
            };
            var apiResponse = new FitBankApiProxy(installAttributes, logger, userConfig).PixKeyGet(apiRequest);

            // A null response and an unsuccessful one are handled alike and both throw.
            if (apiResponse?.Success != true) {
                throw new Exception(GetApiErrorMessage("Erro ao listar chaves PIX", apiResponse));
            }
            var responseList = apiResponse?.PixKeys ?? new List<PixKeyData>();

            if (returnActiveKey) {
                return responseList;
            } else {
                return responseList.Where(k => k.PixKey != (userConfig.PixConfig?.Key?.PixKey ?? "")).ToList();
            }
        }

        private PixKeyData ProxyPixKeyCreateInternal(FitBankModels.UserConfig userConfig = null) {
            if (userConfig?.AccountInfo?.SpbAccount == null) {
                return null; // sem conta bancária associada não é possível criar chave nos padrões do Pix Proxy Fitbank
            }
            // The four bank fields are trimmed and joined; if all are blank, no SPB account exists
            // for the request, so no key is created.
            if ((((userConfig?.AccountInfo?.SpbAccount?.Bank ?? "").Trim()
                + (userConfig?.AccountInfo?.SpbAccount?.BankBranch ?? "").Trim()
                + (userConfig?.AccountInfo?.SpbAccount?.BankAccount ?? "").Trim()
                + (userConfig?.AccountInfo?.SpbAccount?.BankAccountDigit ?? "").Trim()) == string.Empty)) {
                return null; // sem conta bancária associada não é possível criar chave nos padrões do Pix Proxy Fitbank
            }

            // The random keys that exist before the create call are kept, so they can be removed
            // from the later list to find the new key, or returned as a fallback.
            var list = ProxyPixKeyList(userConfig, true);
            var lastByBankAccount = list?.Where(k => k.PixKeyType == PixKeyTypeEnum.RANDOM)?.ToList();
            var last = lastByBankAccount?.LastOrDefault();

            var apiRequest = new PixKeyCreateRequest() {
                TaxNumber = userConfig.TaxNumber,
                PixKeyType = (int)PixKeyTypeEnum.RANDOM,
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit,
            };
            var apiResponse = new FitBankApiProxy(installAttributes, logger, userConfig).PixKeyCreate(apiRequest);

            // If creation fails, the last existing random key is reused; only when there is none
            // does the method throw.
            if (apiResponse?.Success != true) {
                if (last == null) {
                    throw new Exception("Problemas ao criar Chave Pix para as transações RalsaZo");
                } else {
                    return last;
                }
            }

            System.Threading.Thread.Sleep(4000); // esperar 4 segundo para listar chaves novamente, pois a API pode demorar para atualizar a lista de chaves, causando falha na obtenção da chave recém-criada

            // The second listing keeps only random keys with a value, then removes those seen
            // before creation; the first one left is returned, or null if none remain.
            var newList = PixKeyList(userConfig, true);
            var newLastByBankAccount = newList?.Where(k => k.PixKeyType == PixKeyTypeEnum.RANDOM && k.PixKey != null)?.ToList();
            if (newLastByBankAccount == null) {
                return null;
            }
            var unusedKeyData = newLastByBankAccount.Except(lastByBankAccount);

            return unusedKeyData?.FirstOrDefault();
        }

        /// <summary>
        /// Deactivating only clears Active and saves under the "PixDeactivate" label. Activating
        /// sets Active, passes the config through CheckProxyPixConfig and saves under
        /// "PixActivate". A missing PixConfig is created first, so both paths can set its flag.
        /// </summary>
        public FitBankModels.UserConfig PixProxyActivate(FitBankModels.UserConfig userConfig, bool active, bool recreatePixKey = false) {
            if (userConfig == null) {
                throw new Exception("Conta referenciada inexistente");
            }
            userConfig.PixConfig = userConfig.PixConfig ?? new PixConfig();

            if (!active) {
                userConfig.PixConfig.Active = false;
                SaveConfig(userConfig, "PixDeactivate");
                return userConfig;
            }

            if (!userConfig.PixConfig.Active) {
                userConfig.PixConfig.Active = true;
            }

            userConfig = CheckProxyPixConfig(userConfig);

            SaveConfig(userConfig, "PixActivate");

            return userConfig;
        }

        /// <summary>
        /// Without a config, the one from GetPixConfig is used.
        /// </summary>
        private PixQRCodeInfos PixProxyGetById(int documentNumber, FitBankModels.UserConfig userConfig = null) {
            userConfig = userConfig ?? GetPixConfig();

            var apiRequest = new PixGetQRCodeByIdRequest {
                TaxNumber = userConfig.TaxNumber,
                DocumentNumber = documentNumber
            };
            var apiResponse = new FitBankApiProxy(installAttributes, logger, userConfig).PixGetQRCodeById(apiRequest);

            if (apiResponse?.Success != true) {
                throw new Exception(GetApiErrorMessage("Erro ao consular PIX", apiResponse));
            }

            if (apiResponse.GetPixQRCodeByIdInfo == null) {
                throw new Exception(GetApiErrorMessage("Erro ao consular PIX", apiResponse));
            }
            // The document number from the request is written into the result, so callers receive
            // it together with the QR data.
            apiResponse.GetPixQRCodeByIdInfo.DocumentNumber = documentNumber;

            // The hash code comes back in base64; it is decoded to text, then drawn as a 160x160
            // QR image and returned as base64 in QRCodeBase64.
            if (!string.IsNullOrEmpty(apiResponse.GetPixQRCodeByIdInfo.HashCode)) {
                apiResponse.GetPixQRCodeByIdInfo.HashCode = Parser.FromBase64(apiResponse.GetPixQRCodeByIdInfo.HashCode);
            }
            apiResponse.GetPixQRCodeByIdInfo.QRCodeBase64 = BarcodeHelper.GetBase64QRcode(apiResponse.GetPixQRCodeByIdInfo.HashCode, 160, 160);

            return apiResponse.GetPixQRCodeByIdInfo;
        }

        /// <summary>
        /// The charge uses the configured Pix key and SPB account, so Pix must be configured with a
        /// key before this is called.
        /// </summary>
        public PixQRCodeInfos PixProxyQrCodeDynamic(FitBankModels.UserConfig userConfig, decimal documentValue, string additionalInformations, DateTime? dueDate, DateTime? expirationDate, string entity, string id) {
            // With no expiration given, the charge expires five minutes after
            // installAttributes.GetNow(): 14:00:00 gives "dd/MM/yyyy 14:05:00".
            if (expirationDate == null) {
                expirationDate = installAttributes.GetNow().AddMinutes(5);
            }
            var apiRequest = new PixGenerateDynamicQRCodeRequest {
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
                AdditionalData = new List<PixAdditionalData>() {
                    new PixAdditionalData() {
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
            var apiResponse = new FitBankApiProxy(installAttributes, logger, userConfig).PixGenerateDynamicQRCode(apiRequest);

            if (apiResponse?.Success != true) {
                throw new Exception(GetApiErrorMessage("Erro ao gerar PIX QRCode Dinamico", apiResponse));
            }

            // The generate response supplies the document number, and the full charge data,
            // including the QR image, is then read back through PixProxyGetById.
            return PixProxyGetById(apiResponse.DocumentNumber, userConfig);
        }

        public PixInRefundGenerateResponse PixInProxyCancel(string transactionID, FitBankModels.UserConfig userConfig = null) {
            // transactionID must hold two numbers joined by '§', the QR document number and then
            // the refund document number, as in "123§456"; without the separator keys[1] throws,
            // and non-numeric parts make Int32.Parse throw.
            string[] keys = transactionID.Split('§');
            var NumberDocument = keys[0];
            var DocumentRefund = keys[1];
            userConfig = userConfig ?? GetPixConfig();
            // The original charge is read back so the refund takes its value and identifier from
            // it.
            var qrCodeInfos = PixProxyGetById(Int32.Parse(NumberDocument), userConfig);

            var apiRequest = new PixInRefundGenerateRequest() {
                TaxNumber = userConfig.TaxNumber,
                DocumentNumber = Int32.Parse(DocumentRefund),
                RefundValue = (decimal)long.Parse(Application.OnlyNumbers(qrCodeInfos.PrincipalValue)) / 100,
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit,
                Identifier = qrCodeInfos.Identifier
            };
            var apiResponse = new FitBankApiProxy(installAttributes, logger, userConfig).PixInRefundGenerate(apiRequest);

            if (apiResponse?.Success != true) {
                throw new Exception(GetApiErrorMessage("Erro ao gerar Cancelar PIX QRCode Dinamico", apiResponse));
            }
            return apiResponse;
        }

        /// <summary>
        /// Makes sure a BilletConfig exists and marks it active, returning the same config object.
        /// </summary>
        private FitBankModels.UserConfig CheckProxyBilletConfig(FitBankModels.UserConfig userConfig) {
            userConfig.BilletConfig = userConfig.BilletConfig ?? new BilletConfig();

            userConfig.BilletConfig.Active = true;

            return userConfig;
        }
    }
}
