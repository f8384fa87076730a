/*
 * Sends outgoing Pix transfers and payments through the partner API, looks up Pix copy-and-paste
 * data, handles the partner's webhook notifications, and supports account onboarding. Both
 * outgoing Pix methods first create a financial event and pass its EventID into the request
 * Identifier. Webhook then routes each notification by its Method, and the Pix and billet handlers
 * split the '§'-separated identifier to get back the client id and the target record. These
 * handlers replace the shared installAttributes field with attributes for the parsed client before
 * they load config or build other business objects. Account webhooks find the stored partner
 * config by matching a JSON fragment on AccountKey or TaxNumber, then either update it locally or
 * forward the payload to the service app.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Business.Financial;
using RalsaZo.Business.RalsaZoServiceApp;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Financial;
using RalsaZo.DataAccess.Person;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Partners.FitBank
{
    using Validation = RalsaZo.Library.Validation;
    using PixKeyTypeEnum = RalsaZo.Models.Partners.FitBank.PixKeyTypeEnum;
    public partial class FitBankBusiness
    {
        /// <summary>
        /// Creates a financial event for the transfer, then sends one PixOutGenerate request that
        /// debits the configured SPB account and credits the receiver named in pixKeyInfo. It
        /// returns the API response only when Success is true and throws with the API error message
        /// otherwise.
        /// </summary>
        public PixOutGenerateResponse PixTransferRequest(PixKeyInfo pixKeyInfo, int? searchProtocol, decimal documentValue, string additionalInformations = null, DateTime? transferDate = null, UserConfig userConfig = null)
        {

            // Without a caller-supplied config, the Pix-specific config supplies the payer tax
            // number and the source bank account.
            userConfig = userConfig ?? GetPixConfig();

            if (transferDate == null)
            {
                transferDate = installAttributes.GetNow();
            }

            // The event must exist before the request is built, because its EventID goes into the
            // Identifier. WebhookPixOut later parses that identifier to find this event and settle
            // it.
            FinancialEvent ev = CreateEvent((DateTime)transferDate, documentValue, $"Pix Transferencia Avulso - {PartnersEnum.FitBank}",false, pixKeyInfo.ReceiverName);

            #region pix
            // Optional receiver bank fields become empty strings instead of null. The branch is
            // left-padded to four digits, so "12" is sent as "0012".
            var pixRequest = new PixOutGenerateRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PixKey = pixKeyInfo.PixKeyValue,
                PixKeyType = pixKeyInfo.PixKeyType,
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit,
                ToTaxNumber = pixKeyInfo.ReceiverTaxNumber,
                ToName = pixKeyInfo.ReceiverName,
                ToBank = pixKeyInfo.ReceiverBank,
                ToBankBranch = !string.IsNullOrEmpty(pixKeyInfo.ReceiverBankBranch) ? pixKeyInfo.ReceiverBankBranch.PadLeft(4, '0') : "",
                ToBankAccount = !string.IsNullOrEmpty(pixKeyInfo.ReceiverBankAccount) ? pixKeyInfo.ReceiverBankAccount : "",
                ToBankAccountDigit = !string.IsNullOrEmpty(pixKeyInfo.ReceiverBankAccountDigit) ? pixKeyInfo.ReceiverBankAccountDigit : "",
                ToISPB = pixKeyInfo.ReceiverISPB,
                AccountType = string.IsNullOrEmpty(pixKeyInfo.ReceiverAccountType) ? 0 : Convert.ToInt16(Application.OnlyNumbers(pixKeyInfo.ReceiverAccountType.Trim())),
                Value = documentValue,
                Identifier = GetIdentifier("pix", "event", ev.EventID.ToString()),
                PaymentDate = ((DateTime)transferDate).ToString("yyyy/MM/dd"),
                Description = additionalInformations,
                SearchProtocol = searchProtocol
            };

            var pixResponse = apiClient.PixOutGenerate(pixRequest);

            // A null response and Success false or null are handled the same way, and all of them
            // raise an exception.
            if (pixResponse?.Success != true)
            {
                throw new Exception(GetApiErrorMessage("Erro ao gerar PIX Transferência", pixResponse));
            }

            #endregion
            return pixResponse;
        }

        /// <summary>
        /// Resolves a Pix copy-and-paste hash into its payment details. It uses the general config,
        /// not the Pix config, for the tax number. It throws when the call fails or when the
        /// response has no Infos, so a returned response always has Infos set.
        /// </summary>
        public PixGetInfosHashCodeResponse PixGetInfosByHashCode(string hashCode, UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetConfig();

            PixGetInfosHashCodeRequest request = new PixGetInfosHashCodeRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                Hash = hashCode
            };

            var response = apiClient.PixGetInfosHashCode(request);

            if (response?.Success != true)
            {
                throw new Exception(GetApiErrorMessage("Erro ao consultar PIX copia e cola", response));
            }

            if (response.Infos == null)
            {
                throw new Exception("PIX não encontrado");
            }

            return response;
        }

        /// <summary>
        /// Works like PixTransferRequest, but for a QR-code payment. The key type is inferred from
        /// the key text with TypeFromKey instead of being supplied, and the receiver bank fields
        /// are sent as given.
        /// </summary>
        public PixOutGenerateResponse PixPayment(PixQRCodeInfo pixKeyInfo, int? searchProtocol, decimal documentValue, string additionalInformations = null, DateTime? transferDate = null, UserConfig userConfig = null)
        {
            userConfig = userConfig ?? GetPixConfig();

            if (transferDate == null)
            {
                transferDate = installAttributes.GetNow();
            }

            FinancialEvent ev = CreateEvent((DateTime)transferDate, documentValue, $"Pix Pagamento Avulso - {PartnersEnum.FitBank}",false, pixKeyInfo.ReceiverName);

            #region pix
            var pixRequest = new PixOutGenerateRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                PixKey = pixKeyInfo.PixKeyValue,
                PixKeyType = TypeFromKey(pixKeyInfo.PixKeyValue),
                Bank = userConfig.AccountInfo.SpbAccount.Bank,
                BankBranch = userConfig.AccountInfo.SpbAccount.BankBranch,
                BankAccount = userConfig.AccountInfo.SpbAccount.BankAccount,
                BankAccountDigit = userConfig.AccountInfo.SpbAccount.BankAccountDigit,
                ToTaxNumber = pixKeyInfo.ReceiverTaxNumber,
                ToName = pixKeyInfo.ReceiverName,
                ToBank = pixKeyInfo.ReceiverBank,
                ToBankBranch = pixKeyInfo.ReceiverBankBranch.PadLeft(4, '0'),
                ToBankAccount = pixKeyInfo.ReceiverBankAccount,
                ToBankAccountDigit = pixKeyInfo.ReceiverBankAccountDigit,
                ToISPB = pixKeyInfo.ReceiverISPB,
                AccountType = Convert.ToInt16(pixKeyInfo.ReceiverAccountType ?? searchProtocol ?? 0),
                Value = documentValue,
                Identifier = GetIdentifier("pix", "event", ev.EventID.ToString()),
                PaymentDate = ((DateTime)transferDate).ToString("yyyy/MM/dd"),
                Description = additionalInformations,
                SearchProtocol = searchProtocol
            };

            var pixResponse = apiClient.PixOutGenerate(pixRequest);

            if (pixResponse?.Success != true)
            {
                throw new Exception(GetApiErrorMessage("Erro ao pagar PIX", pixResponse));
            }

            #endregion
            return pixResponse;
        }

        /// <summary>
        /// Classifies a Pix key by testing it in a fixed order: CPF, CNPJ, email, phone, and then
        /// random as the fallback. The digit-only forms are tested first, so a key whose digits
        /// pass the CPF or CNPJ check is typed that way even if it was meant as a phone number.
        /// </summary>
        private PixKeyTypeEnum TypeFromKey(string key)
        {
            string onlynumber = Application.OnlyNumbers(key);
            if (Validation.IsCpf(onlynumber))
            {
                return PixKeyTypeEnum.CPF;
            }
            else if (Validation.IsCnpj(onlynumber))
            {
                return PixKeyTypeEnum.CNPJ;
            }
            else if (Validation.IsValidEmail(key))
            {
                return PixKeyTypeEnum.EMAIL;
            }
            else if(key.Replace("+", "").Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "").Trim() == onlynumber)
            {
                return PixKeyTypeEnum.CELLPHONE;
            }
            return PixKeyTypeEnum.RANDOM;
        }

        /// <summary>
        /// Entry point for partner webhook calls. It reads only Method from the body and passes the
        /// raw payload string on, so each handler deserializes the body again into its own request
        /// type.
        /// </summary>
        public void Webhook(string payload)
        {
            if (string.IsNullOrEmpty(payload))
            {
                throw new Exception("Webhook body not found");
            }

            var request = JsonHelper.Deserialize<WebhookRequest>(payload);

            if (string.IsNullOrEmpty(request?.Method))
            {
                throw new Exception("Webhook method not found");
            }

            switch (request.Method)
            {
                case "CreatePixKey":
                case "CancelPixKey":
                    WebhookPixKeyAction(payload);
                    break;
                case "UpdatePixKeyStatus":
                    WebhookPixKeyStatus(payload);
                    break;
                case "PixOut":
                    WebhookPixOut(payload);
                    break;
                case "RefundPixOut":
                    WebhookPixOutRefund(payload);
                    break;
                case "PixIn":
                    WebhookPixIn(payload);
                    break;
                case "RefundPixIn":
                    WebhookPixInRefund(payload);
                    break;
                case "Boleto":
                    WebhookBilletStatus(payload);
                    break;
                case "ChangeBoleto":
                    WebhookBilletChange(payload);
                    break;
                case "UpdateElectronicPayerWebhook":
                    WebhookDDANotification(payload);
                    break;
                case "UpdatePaymentOrderStatus":
                    WebhookPaymentOrderStatusUpdate(payload);
                    break;
                case "UpdateBeneficiaryStatus":
                    WebhookPaymentOrderBeneficiaryStatusUpdate(payload);
                    break;
                case "UpdateLimitPaymentOrder":
                    WebhookPaymentOrderLimitUpdate(payload);
                    break;
                case "UpdateAccount":
                    WebhookUpdateAccount(payload,true);
                    break;
                case "UpdatePersonCondition":
                    WebhookUpdatePersonCondition(payload);
                    break;
                case "UpdateCloseAccount":
                    WebhookUpdateCloseAccount(payload);
                    break;
                // This method is accepted and acknowledged without any processing. Any Method not
                // listed here throws, so the caller sees unknown notifications as failures.
                case "UpdatePersonDocument":
                    break;
                default:
                    throw new Exception($"Webhook method {request.Method} not supported");
            }
        }

        private void WebhookPixKeyAction(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPixKeyAction>(payload);
        }

        private void WebhookPixKeyStatus(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPixKeyStatus>(payload);
        }

        private void WebhookPixOut(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPixOut>(payload);

            // Only notifications whose status is "PAID" (compared after trimming,
            // case-insensitive) change anything. Every other status returns quietly.
            if (!request.Status.Trim().ToUpper().Equals("PAID"))
            {
                return;
            }

            if (string.IsNullOrEmpty(request.Identifier))
            {
                throw new Exception("Identificador não encontrado");
            }

            // The identifier must contain "§event§". The last two '§'-separated parts are read as
            // the client id and the event id, so an identifier ending in "§15§302" targets event
            // 302 of client 15.
            if (!request.Identifier.Contains("§event§"))
            {
                throw new Exception("Identificador inválido");
            }

            string[] values = request.Identifier.Split('§');
            int clientId = int.Parse(values[values.Length - 2]);
            // The shared installAttributes field is replaced before FinancialEventBusiness and
            // GetConfig are used, so both act on the parsed client and not on the instance's
            // original install.
            installAttributes = InstallAttributes.CreateFake(clientId);
            int eventID = int.Parse(values[values.Length - 1]);

            FinancialEventBusiness financialEventBusiness = new FinancialEventBusiness(installAttributes, logger);

            var financialEvent = financialEventBusiness.Get(eventID);

            if (financialEvent == null)
            {
                throw new Exception("Evento não encontrado");
            }

            // A balance below 0.01 means the event is already settled. Returning here keeps a
            // repeated notification from adding a second entry.
            if (financialEvent.Balance < 0.01)
            {
                return;
            }

            var config = GetConfig();

            // A single entry settles the paid amount against the event as a debit (IsCredit false)
            // on the config's financial account and Pix payment type. The partner identifier is
            // stored as the entry's OFXFileEntryID.
            financialEvent.EntryEvents = financialEvent.EntryEvents ?? new List<FinancialEntryEvent>();

            financialEvent.EntryEvents.Add(new FinancialEntryEvent()
            {
                EventID = financialEvent.EventID,
                Balance = financialEvent.Balance,
                Discount = 0,
                Interest = 0,
                Value = (double)request.TotalValue,
                TotalValue = (double)request.TotalValue,
                Amortized = (double)request.TotalValue,
                Entry = new FinancialEntry()
                {
                    Date = request.PaymentDate,
                    Value = (double)request.TotalValue,
                    AccountID = config.FinancialAccount.AccountID,
                    PaymentTypeID = config.PixConfig.PaymentType.PaymentTypeID,
                    ManagementAccountID = financialEvent.ManagementAccountID,
                    IsCredit = false,
                    Observation = "Pagamento PIX",
                    OFXFileEntryID = request.Identifier
                }
            });

            financialEventBusiness.Save(financialEvent, forceGet: true);

        }

        private void WebhookPixOutRefund(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPixOutRefund>(payload);


        }

        private void WebhookPixIn(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPixIn>(payload);

            if (!request.Status.Trim().ToUpper().Equals("PAID"))
            {
                return;
            }

            // Uses the top-level Identifier when it is present, and falls back to the identifier
            // in QRCodeInfos otherwise.
            string identifier = string.IsNullOrEmpty(request.Identifier) ? request.QRCodeInfos?.Identifier : request.Identifier;

            if (string.IsNullOrEmpty(identifier))
            {
                throw new Exception("Identificador não encontrado");
            }

            // The '§' check guarantees at least two parts, so the client-id and id lookups below
            // are always in range. The kind of target ("§event§" or "§partnertransaction§") is
            // decided afterwards.
            if (!identifier.Contains("§"))
            {
                throw new Exception("Identificador inválido");
            }

            string[] values = identifier.Split('§');
            int clientId = int.Parse(values[values.Length - 2]);

            installAttributes = InstallAttributes.CreateFake(clientId);

            string id = values[values.Length - 1];

            // The config is loaded through a new instance built on the parsed client's attributes.
            // Both branches below use it for the account and payment-type ids, or for the Source
            // check.
            FitBankBusiness fitBankBusiness = new FitBankBusiness(installAttributes, logger);

            var config = fitBankBusiness.GetConfig();

            if (identifier.Contains("§event§"))
            {
                int eventID = int.Parse(id);

                FinancialEventBusiness financialEventBusiness = new FinancialEventBusiness(installAttributes, logger);

                var financialEvent = financialEventBusiness.Get(eventID);

                if (financialEvent == null)
                {
                    throw new Exception("Evento não encontrado");
                }

                // The event branch follows the same steps as WebhookPixOut. It skips events with
                // no open balance and records the received value as a credit dated at
                // TransferDate.
                if (financialEvent.Balance < 0.01)
                {
                    return;
                }

                financialEvent.EntryEvents = financialEvent.EntryEvents ?? new List<FinancialEntryEvent>();

                financialEvent.EntryEvents.Add(new FinancialEntryEvent()
                {
                    EventID = financialEvent.EventID,
                    Balance = financialEvent.Balance,
                    Discount = 0,
                    Interest = 0,
                    Value = (double)request.Value,
                    TotalValue = (double)request.Value,
                    Amortized = (double)request.Value,
                    Entry = new FinancialEntry()
                    {
                        Date = request.TransferDate,
                        Value = (double)request.Value,
                        AccountID = config.FinancialAccount.AccountID,
                        PaymentTypeID = config.PixConfig.PaymentType.PaymentTypeID,
                        ManagementAccountID = financialEvent.ManagementAccountID,
                        IsCredit = true,
                        Observation = "Recebimento PIX",
                        OFXFileEntryID = identifier
                    }
                });

                financialEventBusiness.Save(financialEvent, forceGet: true);
            }
            else if (identifier.Contains("§partnertransaction§"))
            {
                // Configs whose Source is the ERP source are handed over whole to the service app,
                // and nothing is recorded locally.
                if (config.Source != null && config.Source == SourceTypeEnum.RalsaZo_ERP)
                {
                    RalsaZoServicesAppBusiness ralsaZoServicesAppBusiness = new RalsaZoServicesAppBusiness(logger);
                    ralsaZoServicesAppBusiness.RedirectWebHookServiceApp(payload, config, clientId);
                    return;
                }

                var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);

                // In this branch, the last identifier part is the partner transaction id, not an
                // event id.
                var partnerTransaction = partnerTransactionBusiness.GetPartnerTransactionByTransactionID(PartnersEnum.FitBank, id);

                if (partnerTransaction == null)
                {
                    throw new Exception("Transação não encontrada");
                }

                partnerTransaction.TransactionCpfCnpj = identifier;
                partnerTransaction.JsonResponse = payload;
                // ExternalReference joins the QR-code document number and the transfer document
                // number with '§'. When QRCodeInfos is null, the text starts with "§".
                partnerTransaction.ExternalReference = $"{request.QRCodeInfos?.DocumentNumber}§{request.DocumentNumber}";
                partnerTransaction.IsPayed = true;

                partnerTransaction = partnerTransactionBusiness.Save(partnerTransaction);

                // The saved transaction is cached for ten minutes under a key built from
                // bankingPrefix and the transaction id, so readers of the dynamic QR code can see
                // the payment without a database lookup.
                string key = $"{bankingPrefix}qrcode-dynamic-{partnerTransaction.TransactionID}";

                RedisHelper.SetCache(logger, key, partnerTransaction, TimeSpan.FromMinutes(10));
            }
            else
            {
                throw new Exception("Identificador inválido");
            }

        }

        private void WebhookPixInRefund(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPixInRefund>(payload);
        }

        /// <summary>
        /// Updates a billet from a status notification. When the new status is PAID, it also
        /// settles the billet's financial event with the paid total. The billet's mapped status
        /// name is saved in every case that reaches the end.
        /// </summary>
        private void WebhookBilletStatus(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookBilletStatus>(payload);

            // Only the second-to-last '§' part, the client id, is taken from the identifier. The
            // billet itself is found by the partner's DocumentNumber.
            string[] values = request.Identifier.Split('§');
            int clientId = int.Parse(values[values.Length - 2]);

            installAttributes = InstallAttributes.CreateFake(clientId);

            FitBankBusiness fitBankBusiness = new FitBankBusiness(installAttributes, logger);
            var config = fitBankBusiness.GetConfig();

            // ERP-sourced configs are forwarded to the service app before any status mapping or
            // billet lookup happens.
            if (config.Source != null && config.Source == SourceTypeEnum.RalsaZo_ERP)
            {
                RalsaZoServicesAppBusiness ralsaZoServicesAppBusiness = new RalsaZoServicesAppBusiness(logger);
                ralsaZoServicesAppBusiness.RedirectWebHookServiceApp(payload,config,clientId);
                return;
            }

            BilletStatusEnum billetStatus = MapBilletStatus(request.Status);

            var billetBusiness = new BilletBusiness(installAttributes, logger);
            var billet = billetBusiness.GetByPartnerId(request.DocumentNumber,PartnersEnum.FitBank);

            if (billet == null)
            {
                throw new Exception("Billet not found");
            }

            if (billetStatus == BilletStatusEnum.PAID)
            {
                var financialEventBusiness = new FinancialEventBusiness(installAttributes, logger);
                var financialEvent = financialEventBusiness.Get(billet.EventID);
                var entryEvent = new FinancialEntryEvent();

                entryEvent.EventID = financialEvent.EventID;
                entryEvent.Balance = financialEvent.Balance;
                // The three optional discount values are added up, with null counting as 0. For
                // example, 1.50, null and 0.50 give a discount of 2.00.
                entryEvent.Discount = (double)(request.DiscountValue.GetValueOrDefault() + request.DiscountValue2.GetValueOrDefault() + request.DiscountValue3.GetValueOrDefault());
                entryEvent.Interest = 0;
                entryEvent.Value = (double)request.TotalValue.Value;
                entryEvent.TotalValue = (double)request.TotalValue.Value;
                entryEvent.Amortized = (double)request.TotalValue.Value;
                entryEvent.Entry.OFXFileEntryID = request.Identifier;

                financialEvent.EntryEvents.Add(entryEvent);
                financialEventBusiness.Save(financialEvent, forceGet: true);
            }

            // The status is written after any settlement, so a failure while saving the event
            // leaves the billet's status unchanged.
            billet.Status = GetBilletStatusName(billetStatus);
            billetBusiness.Save(billet);
        }

        private void WebhookBilletChange(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookBilletChange>(payload);
        }

        private void WebhookDDANotification(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookDDANotification>(payload);
        }

        private void WebhookPaymentOrderStatusUpdate(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPaymentOrderStatusUpdate>(payload);
        }

        private void WebhookPaymentOrderBeneficiaryStatusUpdate(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPaymentOrderBeneficiaryStatusUpdate>(payload);
        }

        private void WebhookPaymentOrderLimitUpdate(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookPaymentOrderLimitUpdate>(payload);
        }

        /// <summary>
        /// Replays the last account-update payload stored for this tax number, under the current
        /// install's client id. It passes webhook=false so the replay does not upload the payload
        /// again. The key must match the one WebhookUpdateAccount writes.
        /// </summary>
        public void CheckUpdateAccount(string taxNumber)
        {
            try
            {
                string key = "fitbank-webhook"+taxNumber.ToString() + ".txt";
                string payload = AmazonHelper.DownloadText(AmazonHelper.S3Places.Partners, installAttributes.ClientId, key);
                if (string.IsNullOrEmpty(payload))
                {
                    return;
                }
                WebhookUpdateAccount(payload, false);


            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies an account-update notification to the stored partner config. It writes the
        /// payload to storage only when the call comes from the webhook, so CheckUpdateAccount can
        /// replay it later.
        /// </summary>
        private void WebhookUpdateAccount(string payload,bool webhook)
        {
            var request = JsonHelper.Deserialize<WebhookUpdateAccount>(payload);

            logger.WriteEvent(string.Format("Payload Webhook {0}", payload));

            if (webhook)
            {
                AmazonHelper.UploadText(AmazonHelper.S3Places.Partners, installAttributes.ClientId, "fitbank-webhook" + request.TaxNumber.ToString()+".txt", payload);
            }

            
            // Notifications without SpbAccount carry no account to store, so they are logged and
            // ignored.
            if (request.SpbAccount == null)
            {
                logger.WriteEvent(string.Format("Não existe conta nesse webhook {0}", request.TaxNumber));
                return;
                
            }        

            // The stored config is found by a text fragment of its JSON, first by AccountKey and
            // then by TaxNumber. The fragment must match the stored JSON exactly, including
            // quoting.
            CompanyPartnerConfig companyPartnerConfigList = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"AccountKey\":\"{request.AccountKey}\"");

            if (companyPartnerConfigList == null || string.IsNullOrEmpty(companyPartnerConfigList.ConfigJson))
            {
                companyPartnerConfigList = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"TaxNumber\":\"{request.TaxNumber}\"");
                
            }

            if (companyPartnerConfigList == null || string.IsNullOrEmpty(companyPartnerConfigList.ConfigJson))
            {
                logger.WriteEvent(string.Format("Configuração não encontrada {0}", request.TaxNumber)); 
                throw new Exception("Configuração não encontrada");
            }

            var config = JsonHelper.Deserialize<UserConfig>(companyPartnerConfigList.ConfigJson);
            // A config that is already active and has both an account key and a bank account needs
            // no update, so the notification is ignored.
            if(config.Active && !string.IsNullOrEmpty(config?.AccountInfo?.AccountKey) && !string.IsNullOrEmpty(config?.AccountInfo?.SpbAccount?.BankAccount))
            {
                return;
            }

            // A separate instance bound to the config's own install does the updates, so the
            // changes are written for that install and not for this one.
            FitBankBusiness fitBankBusiness = new FitBankBusiness(InstallAttributes.CreateFake(config.InstallID), logger);

            if (!object.Equals(config.AccountKey, request.AccountKey))
            {
                config.AccountKey = request.AccountKey;
            }

            if (config.Source != null && config.Source == SourceTypeEnum.RalsaZo_ERP)
            {
                // For ERP-sourced configs, each proxy step receives the config returned by the
                // step before it. The result is saved and then forwarded to the service app, and
                // the local SetAccountInfo path is skipped.
                config = fitBankBusiness.SetProxyAccountInfo(config);
                config = fitBankBusiness.SetProxyAccounUser(config);
                config = fitBankBusiness.CheckProxyAccountInfo(config);
                config = fitBankBusiness.CheckProxyFinancialAccount(config);
                config = fitBankBusiness.CheckProxyPixConfig(config);
                config = fitBankBusiness.CheckProxyBilletConfig(config);
                fitBankBusiness.SaveConfig(config, "GetConfig");

                RalsaZoServicesAppBusiness ralsaZoServicesAppBusiness = new RalsaZoServicesAppBusiness(logger);
                ralsaZoServicesAppBusiness.RedirectWebHookServiceApp(payload, config, config.InstallID);
                return;
            }


            // SetAccountInfo runs before SetAccounUser, and UpdateAccountConfig persists the
            // combined result.
            config = fitBankBusiness.SetAccountInfo(config);
            config = fitBankBusiness.SetAccounUser(config);
            fitBankBusiness.UpdateAccountConfig(config);
        }

        /// <summary>
        /// Copies the partner's message classification and message for a person onto the stored
        /// config's AccountInfo, creating AccountInfo if it is missing.
        /// </summary>
        private void WebhookUpdatePersonCondition(string payload)
        {
            var request = JsonHelper.Deserialize<WebhookUpdatePersonCondition>(payload);

            // The first lookup uses the first entry of AccountsKey as the AccountKey. When that
            // list is empty or null, it uses the tax number in the AccountKey field instead.
            CompanyPartnerConfig companyPartnerConfigList = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"AccountKey\":\"{(request.AccountsKey != null && request.AccountsKey.Count>0 ? request.AccountsKey[0] : request.TaxNumber)}\"");

            if (companyPartnerConfigList == null || companyPartnerConfigList.ConfigJson==null)
            {
                // The fallback lookup by TaxNumber uses the stored form for each document type:
                // plain digits for a CNPJ, and the masked form for a CPF, so 12345678909 becomes
                // "123.456.789-09". Numbers that are neither leave the config unresolved, and the
                // method throws below.
                string taxNumber = Application.OnlyNumbers(request.TaxNumber);
                if (Validation.IsCnpj(taxNumber.Trim()))
                {
                     companyPartnerConfigList = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"TaxNumber\":\"{taxNumber}\"");
                }else if (Validation.IsCpf(taxNumber.Trim()))
                {
                    taxNumber = Convert.ToUInt64(taxNumber).ToString(@"000\.000\.000\-00");
                    companyPartnerConfigList = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"TaxNumber\":\"{taxNumber}\"");
                }
                
            }

            if (companyPartnerConfigList == null)
            {
                throw new Exception("Configuração não encontrada");
            }
            if (companyPartnerConfigList.ConfigJson == null)
            {
                throw new Exception("Configuração invalida");
            }

            var config = JsonHelper.Deserialize<UserConfig>(companyPartnerConfigList.ConfigJson);
            FitBankBusiness fitBankBusiness = new FitBankBusiness(InstallAttributes.CreateFake(config.InstallID), logger);
            if(config.AccountInfo==null)
            {
                config.AccountInfo = new AccountInfo()
                {
                    MessageClassification = request.MessageClassification,
                    Message = request.Message
                };
            }
            else
            {
                config.AccountInfo.MessageClassification= request.MessageClassification;
                config.AccountInfo.Message = request.Message;
            }

            fitBankBusiness.UpdateAccountConfig(config);

        }

        /// <summary>
        /// Builds the onboarding form. CNH is always a required document. When no valid certificate
        /// is found, the form may also ask for the entrepreneur certificate and the ICP-Brasil
        /// electronic certificate.
        /// </summary>
        public InviteForm GetInviteForm()
        {
            InviteForm inviteForm = new InviteForm() { Responsible = new LegalResponsible(), RequiredDocuments = new List<DocumentTypeEnum>() { DocumentTypeEnum.CNH } };

            // CheckCertificate runs first. It can set HasValidCertificate, and company data fills
            // TaxNumber and Name only when these are still empty.
            CheckCertificate(inviteForm);

            if (inviteForm.HasValidCertificate)
            {
                if (string.IsNullOrEmpty(inviteForm.TaxNumber) || string.IsNullOrEmpty(inviteForm.Name))
                {
                    CompanyDataAccess companyDataAccess = new CompanyDataAccess(installAttributes, logger);
                    Company company = companyDataAccess.GetFull();
                    inviteForm.TaxNumber = Text.GetNumericCharacters(company.CNPJ);
                    inviteForm.Name = company.Name;
                }
                inviteForm.Address = GetCompayAddres();
                return inviteForm;
            }

            if (string.IsNullOrEmpty(inviteForm.TaxNumber) || string.IsNullOrEmpty(inviteForm.Name))
            {
                CompanyDataAccess companyDataAccess = new CompanyDataAccess(installAttributes, logger);
                Company company = companyDataAccess.GetFull();
                inviteForm.TaxNumber = Text.GetNumericCharacters(company.CNPJ);
                inviteForm.Name = company.Name;
            }
            // When the name contains more than five digits, for example "12.345.678 JOAO" with
            // eight, the form is returned with CNH as its only required document and without an
            // address.
            if (Text.GetNumericCharacters(inviteForm.Name).Length > 5)
            {
                return inviteForm;
            }

            inviteForm.RequiredDocuments.Add(DocumentTypeEnum.EntrepreneurCertificate);
            inviteForm.RequiredDocuments.Add(DocumentTypeEnum.ElectronicCertificateICPBrazil);
            inviteForm.Address = GetCompayAddres();
            return inviteForm;
        }

        /// <summary>
        /// Returns a message when an account with this CNPJ's digits is already stored under
        /// another install, and null otherwise. The message names the other install's domain.
        /// </summary>
        public string ExistAccountforCnpj(string cnpj)
        {
            CompanyPartnerConfig companyPartnerConfigList = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"TaxNumber\":\"{Application.OnlyNumbers(cnpj).Trim()}\"");

            if (companyPartnerConfigList.ConfigJson!=null)
            {
                var config = JsonHelper.Deserialize<UserConfig>(companyPartnerConfigList.ConfigJson);
                Install install=new InstallBusiness(installAttributes,logger).Get(config.InstallID);

                if (installAttributes.ClientId != config.InstallID)
                {
                    return $"Já existe uma Conta Aberta no FitBank com este CNPJ {Application.OnlyNumbers(cnpj).Trim().FormatCnpj()} na instalação {install.Domain}.erp.example";
                }

                return null;

            }

            return null;
        }

        /// <summary>
        /// When account information already exists for the invite's tax number, the existing person
        /// account is updated. Otherwise the full account-creation flow runs.
        /// </summary>
        public UserConfig CreateAccount(InviteForm inviteForm)
        {
            var config = new UserConfig();

            config.TaxNumber = inviteForm.TaxNumber;

            if (ExistAccountInfo(config))
            {
                return UpdatePersonFullAccount(inviteForm);
            }

            return CreateFull(inviteForm);
        }
    }
}
