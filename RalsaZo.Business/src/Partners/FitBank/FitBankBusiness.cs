/*
 * Loads, checks and maintains the FitBank partner configuration of the current install, and wraps
 * several FitBank account and billet API calls. GetConfig is the main path: it tries a Redis
 * cache, falls back to the stored partner config JSON, may fill in the account from the API,
 * checks a SHA-256 hash, then runs the Check helpers. Those helpers change the shared UserConfig
 * in place and report whether anything changed. A changed config goes through SaveConfig, which
 * writes the database, logs and refreshes the cache; an unchanged one is only cached. The other
 * public methods either read the config through GetConfig or call the API client directly, turning
 * failed responses into exceptions built by GetApiErrorMessage.
 */
using RalsaZo.Business.Financial;
using RalsaZo.Business.General;
using RalsaZo.Business.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Business.Partners.FitBank
{
    using FitBank = RalsaZo.Models.Partners.FitBank;

    /// <summary>
    /// Processa as informações de conta e serviços do FitBank
    /// </summary>
    public partial class FitBankBusiness
    {
        /// <summary>
        /// Built in the constructor and used for every read and write of the stored partner config.
        /// </summary>
        public readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// The single API client for all FitBank calls in this class; it shares the class logger.
        /// </summary>
        private readonly FitBankApiClient apiClient;

        /// <summary>
        /// The partner enum selects the stored config and financial account, bankingName appears in
        /// log and error texts, and bankingPrefix starts every cache key.
        /// </summary>
        private const PartnersEnum partnerEnum = PartnersEnum.FitBank;
        private const string bankingName = "FitBank";
        private const string bankingPrefix = "fitbank-";

        /// <summary>
        /// Payment types are looked up and saved by these EcfAlias values; the Pix alias also
        /// decides the IsPdv and IsOnline flags in SavePaymentType.
        /// </summary>
        private const string bankingPixPaymentTypeAlias = "MUPBK-PIX";
        private const string bankingBilletPaymentTypeAlias = "MUPBK-BILLET";

        public InstallAttributes installAttributes { get; set; }
        public ILogger logger { get; set; }

        /// <summary>
        /// Both collaborators are built here from the same installAttributes and logger, so they
        /// act for the same install as this instance.
        /// </summary>
        public FitBankBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            this.partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);
            this.apiClient = new FitBankApiClient(this.logger);
        }

        /// <summary>
        /// Consulta as informações de Config inseridas no Banco de Dados
        /// </summary>
        public FitBank.UserConfig GetConfig()
        {
            // The key is per install, for example "fitbank-install-config-" followed by the
            // ClientId text.
            var cacheKey = GetCacheKey("config");
            FitBank.UserConfig userConfigCache = RedisHelper.GetCache<FitBank.UserConfig>(this.logger, cacheKey);

            // A cached config is returned without any database or API work in two cases: it is
            // active with active billet and active Pix that has a key, or it is inactive but
            // already has an account key and bank account. Any other cached value falls through
            // and is rebuilt.
            if (userConfigCache != null)
            {
                if (userConfigCache.Active && userConfigCache.BilletConfig != null && userConfigCache.BilletConfig.Active)
                {
                    if (userConfigCache.PixConfig != null && userConfigCache.PixConfig.Active && !string.IsNullOrEmpty(userConfigCache.PixConfig?.Key?.PixKey))
                        return userConfigCache;
                }

                if (!userConfigCache.Active && !string.IsNullOrEmpty(userConfigCache?.AccountInfo?.AccountKey) && !string.IsNullOrEmpty(userConfigCache?.AccountInfo?.SpbAccount?.BankAccount))
                    return userConfigCache;
            }

            // With the partner disabled, or no stored JSON, an empty config is returned and
            // nothing is cached, so the next call checks again.
            if (!this.partnersBusiness.CompanyPartnerEnabled(partnerEnum))
                return new FitBank.UserConfig();

            CompanyPartnerConfig companyConfig = this.partnersBusiness.CompanyPartnerConfigGet(partnerEnum);

            if (companyConfig.ConfigJson == null)
                return new FitBank.UserConfig();

            FitBank.UserConfig userConfig = JsonHelper.Deserialize<FitBank.UserConfig>(companyConfig.ConfigJson);

            // Only an inactive config with no bank account asks the API for the account by
            // TaxNumber.
            if (!userConfig.Active && string.IsNullOrEmpty(userConfig?.AccountInfo?.BankAccount))
            {
                var request = new AccountGetRequest()
                {
                    TaxNumber = userConfig.TaxNumber
                };

                var response = this.apiClient.AccountGet(request);
                // The first returned account is used, and only when it has an SpbAccount, an
                // AccountKey and a BankAccount.
                if (response != null && response.Success && response.AccountData != null && response.AccountData.Accounts != null && response?.AccountData?.Accounts?.FirstOrDefault()?.SpbAccount != null && !string.IsNullOrEmpty(response?.AccountData?.Accounts?.FirstOrDefault()?.AccountKey) && !string.IsNullOrEmpty(response?.AccountData?.Accounts?.FirstOrDefault()?.SpbAccount.BankAccount))
                {
                    // A null AccountKey in the stored config counts as different from the returned
                    // key.
                    if (!string.Equals(userConfig.AccountKey, response?.AccountData?.Accounts?.FirstOrDefault()?.AccountKey))
                        userConfig.AccountKey = response?.AccountData?.Accounts?.FirstOrDefault()?.AccountKey ?? userConfig.AccountKey;

                    // The account key is set first, so these calls, which take and return the
                    // config, see the new key before the account config is updated.
                    userConfig = this.SetAccountInfo(userConfig);
                    userConfig = this.SetAccounUser(userConfig);
                    this.UpdateAccountConfig(userConfig);
                }
            }

            // Missing Pix and billet sections are created here so the steps below can set their
            // flags without null checks.
            userConfig.PixConfig = userConfig.PixConfig ?? new PixConfig();
            userConfig.BilletConfig = userConfig.BilletConfig ?? new BilletConfig();

            userConfig.BilletConfig.Active = true; //Libera Boleto por Padrão
            // The stored Hash must equal SHA-256 of "AccountKey|ClientId|TaxNumber". When it
            // doesn't, or the config is inactive or has no key, Pix is switched off, billet stays
            // on, and the config is cached but not saved.
            if (!userConfig.Active || string.IsNullOrEmpty(userConfig.AccountKey) || !string.Equals(userConfig.Hash, CryptographyHelper.ComputeSha256Hash($"{userConfig.AccountKey}|{this.installAttributes.ClientId.ToString()}|{userConfig.TaxNumber}")))
            {
                userConfig.Active = false;
                userConfig.PixConfig.Active = false;
                userConfig.BilletConfig.Active = true;
                this.CacheConfig(userConfig);
                return userConfig;
            }

            // CheckAccountInfo runs first because its result forces the financial account refresh,
            // and the financial account copies its agency and account numbers from AccountInfo.
            bool updateAccountInfo = this.CheckAccountInfo(userConfig);
            bool updateFinancialAccount = this.CheckFinancialAccount(userConfig, updateAccountInfo);
            bool updatePixConfig = this.CheckPixConfig(userConfig);
            bool updateBilletConfig = this.CheckBilletConfig(userConfig);

            //Atualiza Informações no Banco de Dados
            if (updateAccountInfo || updateFinancialAccount || updatePixConfig || updateBilletConfig)
            {
                // SaveConfig also refreshes the cache, so no separate CacheConfig call is needed
                // on this path.
                this.SaveConfig(userConfig, "GetConfig");
                return userConfig;
            }

            // Nothing changed, so only the cache is refreshed and the database is left as it is.
            this.CacheConfig(userConfig);

            return userConfig;
        }

        private string GetCacheKey(string name)
            => $"{bankingPrefix}install-{name}-{this.installAttributes.ClientId.ToString()}";

        /// <summary>
        /// Entries live for 60 minutes, after which GetConfig rebuilds from the database.
        /// </summary>
        private void CacheConfig(FitBank.UserConfig userConfig)
        {
            var cacheKey = GetCacheKey("config");
            RedisHelper.SetCache(this.logger, cacheKey, userConfig, TimeSpan.FromMinutes(60));
        }

        /// <summary>
        /// The database write comes before the cache write, so the cache only holds a config that
        /// has been saved.
        /// </summary>
        private void SaveConfig(FitBank.UserConfig userConfig, string logMessage)
        {
            //Salva no banco de Dados
            this.partnersBusiness.CompanyPartnerConfigSave(partnerEnum, JsonHelper.Serialize(userConfig));

            //Grava o Log
            this.logger.WriteMessage($"{bankingName}: SaveConfig - {logMessage}", JsonHelper.Serialize(userConfig), MethodBase.GetCurrentMethod());

            CacheConfig(userConfig);
        }

        /// <summary>
        /// Recupera e Comparar as informações Info da principal
        /// </summary>
        private bool CheckAccountInfo(FitBank.UserConfig userConfig)
        {
            // GetConfig always passes a config here, so the fallback is only used by other
            // callers; the same holds for the other Check methods.
            userConfig = userConfig ?? this.GetConfig();

            var accountInfo = this.GetAccountInfo(userConfig);

            // The account info is replaced only when a value came back and its UpdateDate differs
            // from the stored one; a null result keeps the old info and reports no change.
            if (accountInfo != null && accountInfo?.UpdateDate != userConfig.AccountInfo?.UpdateDate)
            {
                userConfig.AccountInfo = accountInfo;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recupera e salvar as informações da conta financeira configurado pelo FitBank
        /// </summary>
        private bool CheckFinancialAccount(FitBank.UserConfig userConfig, bool forceUpdate = false)
        {
            userConfig = userConfig ?? this.GetConfig();

            // A config with no financial account number always forces the account to be rebuilt.
            if (string.IsNullOrEmpty(userConfig?.FinancialAccount?.AccountNumber))
                forceUpdate = true;

            int currentAccountID = userConfig?.FinancialAccount?.AccountID ?? 0;

            var financialAccount = SaveFinancialAccount(userConfig, forceUpdate);

            // Reports a change when the account ID differs or the refresh was forced. For example,
            // with a stored ID of 0 and a saved account with ID 15, the config takes the new
            // account and true is returned.
            if (currentAccountID == (financialAccount?.AccountID ?? 0) && !forceUpdate)
                return false;

            userConfig.FinancialAccount = financialAccount;

            return true;
        }

        /// <summary>
        /// Verifica variaveis de configuração necessaria para que funcion o segmento de Pix
        /// </summary>
        private bool CheckPixConfig(FitBank.UserConfig userConfig, bool recreatePixKey = false)
        {
            userConfig = userConfig ?? this.GetConfig();

            // Exits with no change only when Pix already has a payment type, a key and is active,
            // and no new key is asked for.
            if (userConfig.PixConfig?.PaymentType != null && userConfig.PixConfig?.Key != null

                && !string.IsNullOrEmpty(userConfig.PixConfig?.Key?.PixKey) && userConfig.PixConfig?.Active == true && recreatePixKey == false)
                return false;

            // Creates or reuses the "MUPBK-PIX" payment type with a "QRCode" condition.
            if (userConfig.PixConfig?.PaymentType == null)
                userConfig.PixConfig.PaymentType = SavePaymentType(bankingPixPaymentTypeAlias, "PIX INTEGRADO", "QRCode");

            // An inactive or keyless Pix section is replaced by the result of GetConfigPixKey.
            if (!userConfig.PixConfig.Active || string.IsNullOrEmpty(userConfig.PixConfig?.Key?.PixKey))
                userConfig.PixConfig = GetConfigPixKey(userConfig);

            // A key is created when one is still missing or when recreatePixKey is set; Pix is
            // active only if creation returned a key.
            if ((!userConfig.PixConfig.Active || string.IsNullOrEmpty(userConfig.PixConfig?.Key?.PixKey)) || recreatePixKey)
            {
                userConfig.PixConfig.Key = PixKeyCreateInternal(userConfig);
                userConfig.PixConfig.Active = userConfig.PixConfig.Key != null;
            }

            if (userConfig.PixConfig.Active)
            {
                // Pix stays active only with both a payment type and a key present.
                if (userConfig.PixConfig?.PaymentType == null || userConfig.PixConfig?.Key == null)
                    userConfig.PixConfig.Active = false;
            }

            // Every path past the first check returns true, so GetConfig saves the config whenever
            // Pix was not already complete.
            return true;
        }

        private bool CheckBilletConfig(FitBank.UserConfig userConfig)
        {
            userConfig = userConfig ?? this.GetConfig();

            // A billet section that has a payment type but is inactive is only switched back on.
            // GetConfig sets Active to true before calling, so on that path this branch is not
            // taken.
            if (userConfig.BilletConfig?.PaymentType != null && !userConfig.BilletConfig.Active)
            {
                userConfig.BilletConfig.Active = true;
                return true;
            }

            if (userConfig.BilletConfig?.PaymentType != null) return false;

            // Creates or reuses the "MUPBK-BILLET" payment type with an "À VISTA" condition and
            // reports a change.
            userConfig.BilletConfig.PaymentType = SavePaymentType(bankingBilletPaymentTypeAlias, "BOLETO INTEGRADO", "À VISTA");

            return true;
        }


        /// <summary>
        /// Criar Configuração apartir de outro Partner
        /// </summary>
        public void CreateConfig(FitBank.UserConfig userConfig)
        {
            // TaxNumber and AccountKey are required. The config is stored as given and no Hash is
            // computed here, so HasAccount will only pass if the caller supplied a matching Hash.
            if (userConfig == null)
                throw new Exception($"userConfig is null");

            if (string.IsNullOrEmpty(userConfig.TaxNumber))
                throw new Exception($"userConfig.TaxNumber is null");

            if (string.IsNullOrEmpty(userConfig.AccountKey))
                throw new Exception($"userConfig.AccountKey is null");

            this.SaveConfig(userConfig, "CreateConfig");
        }

        /// <summary>
        /// Verifica se existe e esta correto a Chave no Banco de Dados e também compara se tem um usuario do PDV correspondente ..
        /// </summary>
        public bool HasAccount(FitBank.UserConfig userConfig = null)
        {
            userConfig = userConfig ?? this.GetConfig();

            // All four conditions must hold before the hash is compared; an empty Hash returns
            // false without calling ComputeHash.
            var hasAccount = (!string.IsNullOrEmpty(userConfig.TaxNumber) &&
                              !string.IsNullOrEmpty(userConfig.AccountKey) &&
                              !string.IsNullOrEmpty(userConfig.Hash)) && userConfig.Active;

            if (!hasAccount)
                return false;

            return userConfig.Hash.Equals(ComputeHash(userConfig));
        }

        private FinancialAccount SaveFinancialAccount(FitBank.UserConfig userConfig = null, bool forceUpdate = false)
        {
            userConfig = userConfig ?? this.GetConfig();

            // An existing account on the config is kept unless a refresh is forced.
            if (userConfig.FinancialAccount != null && !forceUpdate)
                return userConfig.FinancialAccount;

            var financialAccountBusiness = new FinancialAccountBusiness(this.installAttributes, this.logger);

            // Looks for an existing FitBank financial account of the install; without forceUpdate
            // that account is returned as it is.
            FinancialAccount financialAccount =
                financialAccountBusiness.List(null, PartnersEnum.FitBank, false)?.FirstOrDefault();

            if (financialAccount != null && !forceUpdate)
                return financialAccount;

            // The bank record marked with the FitBank partner is required; without one no account
            // is created and null is returned.
            Bank bank =
                new BankBusiness(this.installAttributes, this.logger)
                    .List()
                    .FirstOrDefault(b => b.Partner.HasValue && b.Partner == PartnersEnum.FitBank);

            if (bank == null)
                return null;

            try
            {
                // Reuses the account found above when there is one, so a forced refresh updates it
                // instead of adding another.
                financialAccount = financialAccount ?? new FinancialAccount();
                financialAccount.Partner = PartnersEnum.FitBank;
                financialAccount.Bank = bank;
                financialAccount.BankID = bank.BankID;
                financialAccount.BankName = bank.Name;
                // Agency and account numbers come from AccountInfo.SpbAccount; a missing value
                // becomes an empty string.
                financialAccount.AgencyNumber = userConfig.AccountInfo?.SpbAccount?.BankBranch ?? "";
                financialAccount.AgencyDigit = "";
                financialAccount.AccountNumber = userConfig.AccountInfo?.SpbAccount?.BankAccount ?? "";
                financialAccount.AccountDigit = userConfig.AccountInfo?.SpbAccount?.BankAccountDigit ?? "";
                financialAccount.Name = bank.Slug;
                financialAccount.Active = true;
                financialAccount.IsPreDefined = false;
                financialAccount.IsInternal = false;
                financialAccount.IsDefault = false;

                return financialAccountBusiness.Save(financialAccount);
            }
            catch (Exception)
            {
                // Any failure while building or saving gives null, which CheckFinancialAccount
                // treats as account ID 0.
                return null;
            }
        }

        private PaymentType SavePaymentType(string alias, string name, string conditionName)
        {
            var paymentTypeBusiness = new PaymentTypeBusiness(this.installAttributes, this.logger);

            // Payment types are matched by EcfAlias, so repeated calls update one record instead
            // of adding new ones.
            var paymentType =
                paymentTypeBusiness.ListAll()
                    .FirstOrDefault(currentPaymentType => alias.Equals(currentPaymentType.EcfAlias));

            if (paymentType == null)
                paymentType = new PaymentType();

            // Only the Pix type is marked for PDV and online use; the billet type gets false for
            // both.
            paymentType.IsPdv = alias.Equals(bankingPixPaymentTypeAlias);
            paymentType.Name = name;
            paymentType.Order = 0;
            paymentType.IsPreDefined = true;

            paymentType.EcfAlias = alias;
            paymentType.Code = "99";
            paymentType.IsOnline = alias.Equals(bankingPixPaymentTypeAlias);
            paymentType.Active = true;
            paymentType.PartnerID = PartnersEnum.FitBank;

            if (paymentType.PaymentConditions == null)
                paymentType.PaymentConditions = new List<PaymentCondition>();

            // The condition is added or updated before saving, so it is saved together with the
            // payment type.
            SetPaymentCondition(paymentType, conditionName);
            // The saved instance returned by the business layer is what the caller stores in the
            // config.
            paymentType = paymentTypeBusiness.Save(paymentType);

            return paymentType;
        }

        private void SetPaymentCondition(PaymentType paymentType, string conditionName)
        {
            // Matches a condition by name, ignoring case and outer spaces, with or without
            // parentheses; for "À VISTA" both "à vista" and "(À Vista)" match.
            var paymentCondition =
                paymentType.PaymentConditions.FirstOrDefault(c => (c.Name.Trim().ToLower() == conditionName.Trim().ToLower()) ||
                                                                 (c.Name.Trim().ToLower() == $"({conditionName.Trim().ToLower()})"));

            // A matching condition is reset to the same single-installment, immediate sale
            // settings used for a new one, so no duplicate is added.
            if (paymentCondition != null)
            {
                paymentCondition.IsActiveSale = true;
                paymentCondition.IsCashCondition = false;
                paymentCondition.IsPreDefined = true;
                paymentCondition.IsActivePurchase = false;
                paymentCondition.InstallmentsQuantity = 1;
                paymentCondition.IntervalFirstDay = 0;
                paymentCondition.ReceiveDays = 0;

                return;
            }

            paymentType.PaymentConditions.Add(new PaymentCondition()
            {
                Name = conditionName,
                IsActiveSale = true,
                IsCashCondition = false,
                IsPreDefined = true,
                IsActivePurchase = false,
                InstallmentsQuantity = 1,
                IntervalFirstDay = 0,
                ReceiveDays = 0,
            });
        }

        private FitBank.Address GetCompayAddres()
        {
            var companyBusiness = new CompanyBusiness(this.installAttributes, this.logger);
            var company = companyBusiness.GetFull();

            // Builds the address from the company billing address. An empty number becomes "S/N",
            // for example "Rua A,S/N", and the zip code keeps digits only.
            return new FitBank.Address()
            {
                AddressLine = $"{company.BillingAddress.Address},{(string.IsNullOrEmpty(company.BillingAddress.Number) ? "S/N" : company.BillingAddress.Number)}",
                AddressLine2 = string.Empty,
                ZipCode = RalsaZo.Utils.Application.OnlyNumbers(company.BillingAddress.Zipcode),
                Neighborhood = company.BillingAddress.District,
                CityName = company.BillingAddress.City,
                State = company.BillingAddress.State,
                Country = company.BillingAddress.Country,
                Complement = company.BillingAddress.Complement,
                Reference = string.Empty,
                CityCode = company.BillingAddress.CityIbgeCode,
                AddressType = 0
            };
        }

        private string CompanyAverageRevenueGet()
        {
            // The revenue comes from the company business layer as a double.
            Double averageRevenue = new CompanyBusiness(this.installAttributes, this.logger).CompanyAverageRevenueGet();
            var culture = new CultureInfo("de-DE");

            // Rounds revenue to two decimals and returns it with a dot separator, for example
            // 1234.5 becomes "1234.50". The "N2" text is formatted and parsed with de-DE, so the
            // separators always match.
            return Decimal.Parse(averageRevenue.ToString("N2", culture), NumberStyles.Number, culture).ToString("F2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Joins type, entity, ClientId and id with "§" after a "fitbank" prefix, so the same id
        /// under another install gives a different identifier.
        /// </summary>
        private string GetIdentifier(string type, string entity, string id)
            => $"fitbank§{type}§{entity}§{this.installAttributes.ClientId}§{id}";

        /// <summary>
        /// Builds the text for a failed API call. Validation pairs are joined as "Key - Value," and
        /// the trailing comma is removed, for example "Amount - Required,Date - Invalid". A
        /// validation text passed in takes the place of the response pairs.
        /// </summary>
        private string GetApiErrorMessage(string errorMessage, BaseApiResponse response, string validation = "")
        {
            if (string.IsNullOrEmpty(validation) && (response?.Validation?.Any() ?? false))
            {
                response.Validation.ForEach(v =>
                {
                    validation += $"{v.Key} - {v.Value.ToString()},";
                });
            }
            if (!string.IsNullOrEmpty(validation) && validation.EndsWith(","))
            {
                validation = validation.Substring(0, validation.Length - 1);
            }

            // The text falls back from validation to the response Message and then to
            // "Indefinido", and is wrapped as "<errorMessage> no FitBank - (<text>)".
            var message = string.IsNullOrEmpty(validation) ? string.IsNullOrEmpty(response?.Message ?? "") ? "Indefinido" : response.Message : validation;
            var fullMessage = $"{errorMessage} no {bankingName} - ({message})";

            return fullMessage;
        }

        public ChangePersonInfoResponse ChangeAddressAccount(string taxNumber, string addressLine, string addressLine2, string zipCode, string cityName, string state, int birthState, int addressType, string country, string email, string phone)
        {

            var cnpjBusiness = new CnpjServiceBusiness(this.logger);
            // The tax number must be found by the CNPJ service before anything is sent; a null
            // lookup result throws.
            if (cnpjBusiness.GetCnpjData(Application.OnlyNumbers(taxNumber), false, 1, false) == null)
                throw new Exception($"Cnpj inválido ou não encontrado.");
            taxNumber = Application.OnlyNumbers(taxNumber.Trim());
            // The stored config is found by matching the JSON fragment "TaxNumber":"<digits>", so
            // the tax number is reduced to digits first.
            var companyPartnerConfig = this.partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank, $"\"TaxNumber\":\"{taxNumber}\"");
            if (companyPartnerConfig == null)
                throw new Exception($"Configuração não encontrada");
            if (companyPartnerConfig.ConfigJson == null)
                throw new Exception($"Configuração invalida");

            var personInfoList = new List<PersonInfo>();

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.AddressLine,
                PersonInfoValue = addressLine,
            });

            // The second address line is sent only when it has a value; the other fields are
            // always sent.
            if (!string.IsNullOrEmpty(addressLine2))
            {
                personInfoList.Add(new PersonInfo()
                {
                    PersonInfoType = (int)PersonInfoTypeEnum.AddressLine2,
                    PersonInfoValue = addressLine2,
                });
            }

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.ZipCode,
                PersonInfoValue = Application.OnlyNumbers(zipCode),
            });

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.CityName,
                PersonInfoValue = cityName,
            });

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.State,
                PersonInfoValue = state
            });

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.AddressType,
                PersonInfoValue = addressType.ToString()
            });

            // An empty country is sent as "Brasil".
            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.Country,
                PersonInfoValue = !string.IsNullOrEmpty(country) ? country : "Brasil"
            });

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.Email,
                PersonInfoValue = email
            });

            personInfoList.Add(new PersonInfo()
            {
                PersonInfoType = (int)PersonInfoTypeEnum.PhoneNumber,
                PersonInfoValue = Application.OnlyNumbers(phone)
            });

            // The change is sent as signed, with the install's current time as the signature date.
            var request = new ChangePersonInfoRequest()
            {
                TaxNumber = RalsaZo.Utils.Application.OnlyNumbers(taxNumber).Trim(),
                PersonInfos = personInfoList,
                WasSigned = true,
                SignatureDate = this.installAttributes.GetNow()
            };

            var response = this.apiClient.ChangePersonInfo(request);
            if (response == null || !response.Success)
                throw new Exception(GetApiErrorMessage("Erro ao atualizar conta", response));

            // A successful response must also carry a RequestIdentifier, or the change is treated
            // as failed.
            if (string.IsNullOrEmpty(response.RequestIdentifier))
                throw new Exception(GetApiErrorMessage("Erro ao atualizar conta", response, "AccountKey não retornada"));

            //Atualiza as informações de endereço na configuração do FitBank
            var userConfig = JsonHelper.Deserialize<FitBank.UserConfig>(companyPartnerConfig.ConfigJson);

            //No conta FitBank
            if (null != userConfig.InviteForm && null != userConfig.InviteForm.Address)
            {
                // The stored zip code and phone keep the caller's text, while the request sent
                // only their digits; the stored AddressType is always 0, whatever addressType was
                // sent.
                userConfig.InviteForm.Address.AddressLine = addressLine;
                userConfig.InviteForm.Address.AddressLine2 = addressLine2 ?? "";
                userConfig.InviteForm.Address.ZipCode = zipCode;
                userConfig.InviteForm.Address.CityName = cityName;
                userConfig.InviteForm.Address.State = state;
                userConfig.InviteForm.Address.BirthState = birthState;
                userConfig.InviteForm.Address.AddressType = 0;
            }
            //Responsavel no FitBank
            if (null != userConfig.InviteForm && null != userConfig.InviteForm.Responsible)
            {
                userConfig.InviteForm.Responsible.Mail = email;
                userConfig.InviteForm.Responsible.Phone = phone;
            }

            // The stored config is changed only after the API accepted the change, so a failed
            // call leaves it as it was.
            this.SaveConfig(userConfig, "UpdateChangeAddressAccount");

            return response;
        }

        public AccountAddressGetResponse GetAccountAddress(string taxNumber)
        {
            AccountAddressGetRequest request = new AccountAddressGetRequest();
            // The tax number is trimmed and reduced to digits before the request.
            request.TaxNumber = Application.OnlyNumbers(taxNumber.Trim());

            var response = this.apiClient.AccountAddressGet(request);
            if (response == null || !response.Success)
                throw new Exception(GetApiErrorMessage("Erro na consulta do endereço.", response));

            // A successful response with no addresses is also treated as an error.
            if (response.Addresses == null || response.Addresses.Count == 0)
                throw new Exception(GetApiErrorMessage("Erro na consulta do endereço", response, "Endereço não encontrado."));

            return response;
        }

        public BilletGetListByDateResponse GetListBillet(string dataInitial, string dataFinal, int type, int pageIndex, string taxNumber)
        {
            // Pages are fixed at 10 billets; pageIndex picks the page and the date range and type
            // are passed through unchanged.
            BilletGetListByDateRequest request = new BilletGetListByDateRequest()
            {
                PageIndex = pageIndex,
                PageSize = 10,
                Date = new BilletDateRequest()
                {
                    Initial = dataInitial,
                    Final = dataFinal,
                    Type = type
                },
                Supplier = new BilletSupplierRequest()
                {
                    TaxNumber = Application.OnlyNumbers(taxNumber.Trim())
                }
            };

            var response = this.apiClient.BilletGetListByDate(request);
            if (response == null || !response.Success)
                throw new Exception(GetApiErrorMessage("Erro ao listar Boletos Bancarios.", response));

            // The returned page is sorted by BoletoInId before it goes back to the caller.
            response.Boletos = response.Boletos.OrderBy(item => item.Boleto.BoletoInId).ToList();

            return response;
        }

        public BilletCancelResponse CancelBillet(string documentNumber)
        {
            // The cancel request sends zero for both rate fields.
            BilletCancelRequest request = new BilletCancelRequest()
            {
                DocumentNumber = documentNumber,
                RateSent = decimal.Zero,
                RateValue = decimal.Zero
            };

            var response = this.apiClient.BilletCancel(request);
            if (response == null || !response.Success)
                throw new Exception(GetApiErrorMessage("Erro ao cancelar Boletos Bancarios.", response));

            return response;
        }

        public FinancialAccount GetFinancialAccount(FitBank.UserConfig userConfig = null)
        {
            userConfig = userConfig ?? this.GetConfig();

            // No financial account is returned unless HasAccount accepts the config, including the
            // hash check.
            if (!this.HasAccount(userConfig))
                return null;

            return userConfig.FinancialAccount;
        }
    }
}
