/*
 * Builds the company, address, tax and people sections of the SyncData package sent to the PDV, as
 * parts of the SyncBusiness partial class. GetSyncCompany merges the company record with
 * configuration, fiscal provider status, desktop client info, bar tab settings, partner settings
 * and the POS CFe data into one sync company, and FillSyncDataCompanies stores it. The transaction
 * nature filler reads syncData.Companies, so FillSyncDataCompanies must run before it. When
 * lastSync has a value, most fillers also fill an id list, and users and clients are further
 * reduced to rows changed after lastSync. Every filler logs a failure and rethrows it wrapped in
 * an InvalidOperationException whose message names the section.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.Business.Fiscal;
using RalsaZo.Business.Partners;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Pos;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Person;
using RalsaZo.Models.Pos;
using RalsaZo.Models.Report;
using RalsaZo.Models.Sync;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using TransactionNature = RalsaZo.Models.Sync.TransactionNature;
using TransactionNatureTaxCfop = RalsaZo.Models.Sync.TransactionNatureTaxCfop;
using TransactionNatureTaxCfopItem = RalsaZo.Models.Sync.TransactionNatureTaxCfopItem;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Models.Configuration;
using RalsaZo.Extensions;
using RalsaZo.Business.Person;
using RalsaZo.Models.Financial;
using RalsaZo.Models.CyraRel;
using RalsaZo.Models.Fiscal;
using RalsaZo.Business.Fiscal;
using CompanyAddress = RalsaZo.Models.Sync.CompanyAddress;
using PersonType = RalsaZo.Models.Sync.PersonType;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {

        /// <summary>
        /// Assembles the single sync company record for one POS from several configuration sources;
        /// it throws when the company is missing or a fiscal document is required without a billing
        /// address, and returns a new object with the POS CFe data applied last.
        /// </summary>
        private Models.Sync.Company GetSyncCompany(Models.Person.Company company, DateTime serverSyncDate, bool useFiscalDocument, Models.Pos.Pos pos)
        {
            // A missing company stops the sync here rather than failing later on a null
            // dereference; the message carries the client id so the failing installation can be
            // found in logs.
            if (company == null)
            {
                throw new InvalidOperationException($"Registro da company não encontrado -- id_omega={installAttributes.ClientId}");
            }

            // The billing address is only mandatory when fiscal documents are used; otherwise UF
            // below is sent as an empty string.
            if (useFiscalDocument && company.BillingAddress == null)
            {
                throw new InvalidOperationException("Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações da empresa.");
            }

            var objCompanyConfigBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
            // Configuration row 1 is read; its MaximumDiscountPDV, exchange coupon, stock and cash
            // limit settings are copied into the sync company.
            var objCompanyConfiguration = objCompanyConfigBusiness.Get(1);
            var resultFiscalConfiguration = new FiscalBusiness(installAttributes, logger).GetFiscalConfiguration();
            var barTabConfiguration = new BarTabConfigurationBusiness(installAttributes, logger).Get();
            // The maximum discount is converted to double because the sync model carries it as
            // double.
            double maxDiscount = (double) objCompanyConfiguration.MaximumDiscountPDV;

            CompanyBusiness companyBusiness = new CompanyBusiness(installAttributes, logger);
            // All person attributes are loaded once and then picked by type id, so each lookup
            // below is an in-memory search; a missing attribute yields null and the matching field
            // falls back to 0 or null.
            List<PersonAttribute> personAttribute = companyBusiness.ListPersonAttribute();
            PersonAttribute attrCreditProgram = personAttribute.FirstOrDefault(x => x.AttributeTypeID == 93);
            PersonAttribute attrAddInfoNfce = personAttribute.FirstOrDefault(x => x.AttributeTypeID == 95);
            PersonAttribute attrTefType = personAttribute.FirstOrDefault(x => x.AttributeTypeID == 105);
            PersonAttribute attrStockValorizationMethod = personAttribute.FirstOrDefault(x => x.AttributeTypeID == 121);
            PersonAttribute attrUseHiddenCloseOperation = personAttribute.FirstOrDefault(x => x.AttributeTypeID == 120);
            string logo = companyBusiness.GetLogoBase64();

            //Busca parceiros habilitados no Balcão
            var partnersList = new PartnersBusiness(installAttributes, logger).CompanyPartnerConfigList(pos?.PdvID);
            // Inactive partners are dropped only when the list has items, so a null list stays
            // null and is serialized as is.
            if (partnersList != null && partnersList.Count > 0)
            {
                partnersList = partnersList.Where(x => x.Active == true).ToList();
            }

            //serializo o objeto para passar na propriedade do objeto de Sync
            var partnersListJson = JsonHelper.Serialize(partnersList, false, false);

            // One call returns the enabled flag, provider name and a single shared error message
            // for all four invoice types (NF-e, NFC-e, CF-e, NFS-e), used by the message fields
            // below.
            var resultGetProviderEnabled = new InvoiceIssuerBusiness(installAttributes, logger).CheckProviderEnabled();
            var DesktopClientInfo = new CyraRelBusiness(installAttributes, logger).GetDesktopClientInfo();

            // Each provider message is chosen in three steps: a flag of 1 gives the "available"
            // text; otherwise the shared errorMessage is used when it is not empty; otherwise the
            // "unavailable" text, so with nfceProviderEnabled 0 and errorMessage empty the result
            // is "NFC-e indisponível". Attribute-based fields such as TefType become 0 when the
            // attribute is missing or its value is empty, and a blank CNPJ is replaced by a fixed
            // formatted string.
            var companySync = new Models.Sync.Company
            {
                ID = 1.ToString(),
                Name = company.Name,
                CNPJ = !string.IsNullOrWhiteSpace(company.CNPJ) ? company.CNPJ : "00.000.000/0000-00",
                IE = company.IE,
                IM = company.IM,
                UF = company.BillingAddress == null ? "" : company.BillingAddress.State,
                Domain = installAttributes.Domain,
                OmegaID = installAttributes.ClientId,
                Logo = logo,
                CreditProgramType = attrCreditProgram != null && !string.IsNullOrEmpty(attrCreditProgram.Value) ? attrCreditProgram.Value.ToInt32() : 0,
                AdditionalInformationNfce = attrAddInfoNfce != null && !string.IsNullOrEmpty(attrAddInfoNfce.Value) ? attrAddInfoNfce.Value : null,
                ConfigJson = null, // NOTE: Não existe mais configjson, porém manter esta propriedade do objeto sync para não quebrar versão atual do Desktop que esta rodando nos clientes, precisa ser removido somente quando o Desktop for atualizado
                MaxDiscount = maxDiscount,
                AlternativeName = company.AlternativeName,
                Email = company.Email,
                IeST = company.IeST,
                Phone = company.Phone,
                Whatsapp = company.Whatsapp,
                NfePrintOrientation = company.NfePrintOrientation,
                IdTaxRegime = company.IdTaxRegime,
                CrtNumber = company.CrtNumber,
                UseNfe = company.UseNfe,
                UseNfse = company.UseNfse,
                UseNfce = company.UseNfce,
                UseCfe = company.UseCfe,
                NfeProviderEnabled = resultGetProviderEnabled.nfeProviderEnabled,
                NfceProviderEnabled = resultGetProviderEnabled.nfceProviderEnabled,
                CfeProviderEnabled = resultGetProviderEnabled.cfeProviderEnabled,
                NfseProviderEnabled = resultGetProviderEnabled.nfseProviderEnabled,
                NfeProviderMessage = resultGetProviderEnabled.nfeProviderEnabled == 1 ? "NF-e disponível" : !string.IsNullOrEmpty(resultGetProviderEnabled.errorMessage) ? resultGetProviderEnabled.errorMessage : "NF-e indisponível",
                NfceProviderMessage = resultGetProviderEnabled.nfceProviderEnabled == 1 ? "NFC-e disponível" : !string.IsNullOrEmpty(resultGetProviderEnabled.errorMessage) ? resultGetProviderEnabled.errorMessage : "NFC-e indisponível",
                CfeProviderMessage = resultGetProviderEnabled.cfeProviderEnabled == 1 ? "CF-e disponível" : !string.IsNullOrEmpty(resultGetProviderEnabled.errorMessage) ? resultGetProviderEnabled.errorMessage : "CF-e indisponível",
                NfseProviderMessage = resultGetProviderEnabled.nfseProviderEnabled == 1 ? "NFS-e disponível" : !string.IsNullOrEmpty(resultGetProviderEnabled.errorMessage) ? resultGetProviderEnabled.errorMessage : "NFS-e indisponível",
                NfeProviderName = resultGetProviderEnabled.nfeProviderName,
                NfceProviderName = resultGetProviderEnabled.nfceProviderName,
                CfeProviderName = resultGetProviderEnabled.cfeProviderName,
                NfseProviderName = resultGetProviderEnabled.nfseProviderName,
                CfeActivationCode = company.CfeActivationCode,
                CfeSerialNumber = company.CfeSerialNumber,
                CfeSignature = company.CfeSignature,
                CfeBrand = company.CfeBrand,
                DesktopEnabled = DesktopClientInfo.Enabled == true ? 1 : 0,
                DesktopVersion = DesktopClientInfo.Version,
                DesktopPort = DesktopClientInfo.Port,
                A1Enabled = DesktopClientInfo.A1Enabled == true ? 1 : 0,
                DesktopLocalServerIp = DesktopClientInfo.LocalServerIp,
                DesktopLocalServerPort = DesktopClientInfo.LocalServerPort,
                QRCodeNfceTokenID = company.QRCodeNfceTokenID,
                QRCodeNfceTokenCsc = company.QRCodeNfceTokenCsc,
                CertificateNfeName = company.CertificateNfeName,
                CertificateNfePassword = company.CertificateNfePassword,
                SendEmailNfe = company.SendEmailNfe,

                UseBarTab = barTabConfiguration.UseBartab == true ? 1 : 0,
                UseBarTabServer = barTabConfiguration.UseBartabServer == true ? 1 : 0,
                UseKitchenPrinter = barTabConfiguration.UseKitchenPrinter == true ? 1 : 0,
                ConsumptionLimit = (double)barTabConfiguration.ConsumptionLimit,
                UseButtonGroupPrinter = barTabConfiguration.UsePosButtonGroupPrinter == true ? 1 : 0,
                UseDelivery = barTabConfiguration.UsePdvDelivery == true ? 1 : 0,
                DeliveryFee = barTabConfiguration.DeliveryFee,
                UseServiceWaiterTip = barTabConfiguration.UseWaiterServiceTip == true ? 1 : 0,
                TipPercentage = (int?)barTabConfiguration.TipPercentage,

                EnableExchangeCoupon = objCompanyConfiguration.EnableExchangeCoupon,
                ValidityExchangeCoupon = objCompanyConfiguration.ValidityExchangeCoupon,
                EnableStockPdv = objCompanyConfiguration.EnableStockPdv,

                IdSource = installAttributes.SourceId,

                TefType = attrTefType != null && !string.IsNullOrEmpty(attrTefType.Value) ? attrTefType.Value.ToInt32() : 0,

                UseHiddenCloseOperation = attrUseHiddenCloseOperation != null && !string.IsNullOrEmpty(attrUseHiddenCloseOperation.Value) ? attrUseHiddenCloseOperation.Value.ToInt32() : 0,
                StockValorizationMethod = attrStockValorizationMethod != null && !string.IsNullOrEmpty(attrStockValorizationMethod.Value) ? attrStockValorizationMethod.Value.ToInt32() : 0,
                CompanyPartnerConfig = partnersListJson,
                NfceOfflineNumber = pos.NfceOfflineNumber,
                NfceOfflineSerie = pos.NfceOfflineSerie,
                CashFreeLimit = objCompanyConfiguration.CashFreeLimit,
                ServerSyncDate = serverSyncDate.ToString()
            };

            // When the POS has its own CFe configuration, its values replace the company-level CFe
            // fields set above, and CfeBrandID is only filled on this path.
            if (pos.CfeConfiguration != null)
            {
                //setta as infos de Certificado BR que são armazenados na Pos.
                //as informações na tabela de Company não serão mais usadas, apenas estão armazenadas para compatibilidade com bancos antigos
                companySync.CfeActivationCode = pos.CfeConfiguration.CfeActivationCode;
                companySync.CfeSerialNumber = pos.CfeConfiguration.CfeSerialNumber;
                companySync.CfeSignature = pos.CfeConfiguration.CfeSignature;
                companySync.CfeBrand = pos.CfeConfiguration.CfeBrand;
                companySync.CfeBrandID = pos.CfeConfiguration.CfeBrandID;
            }

            // The company's certificate bytes are not part of this object; FillSyncDataCompanies
            // attaches them for one installation source.
            return companySync;
        }

        /// <summary>
        /// Replaces syncData.Companies with a one-item list built by GetSyncCompany and records its
        /// id; any failure, including the validation exceptions from GetSyncCompany, is logged and
        /// rethrown wrapped.
        /// </summary>
        private void FillSyncDataCompanies(ref SyncData syncData, Models.Person.Company company, DateTime serverSyncDate, bool useFiscalDocument, Models.Pos.Pos pos)
        {
            try
            {
                // Validation for a null company or a missing billing address happens inside
                // GetSyncCompany, so those errors arrive here and get the Companies prefix added
                // to their message.
                var companySync = this.GetSyncCompany(company, serverSyncDate, useFiscalDocument, pos);

                // A new list is created on every call, so earlier companies on the same SyncData
                // are discarded.
                syncData.Companies = new List<Models.Sync.Company>();
                syncData.Companies.Add(companySync);                
                // The sync company id is always "1", so this list is always [1]; long.Parse would
                // throw if that id were ever made non-numeric.
                syncData.CompaniesIdsList = syncData.Companies.Select(a => long.Parse(a.ID)).ToList();

                //seta o certificado caso a origem da instalação seja a 61
                if (installAttributes.SourceId == 61)
                {
                    // Certificate bytes are fetched by client id and the company certificate name,
                    // and only for installations with source id 61.
                    var certificateBytes = AmazonHelper.GetInstallCertificateByte(installAttributes.ClientId, company.CertificateNfeName, null);
                    // The list holds exactly the one company added above, so FirstOrDefault always
                    // finds it here.
                    syncData.Companies.FirstOrDefault().Certificate = certificateBytes;
                }
            }
            catch (Exception ex)
            {
                // The original exception stays as the inner exception, so its stack trace is kept
                // while the message tells which section failed.
                var message = $"Erro ao obter os dados de \"Companies\" para enviar para o PDV -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Sends the company's billing address as the only company address; the same null-company
        /// and fiscal checks as GetSyncCompany run here too, because this method can be called
        /// without it.
        /// </summary>
        private void FillSyncDataCompanyAddresses(ref SyncData syncData, Models.Person.Company company, bool useFiscalDocument)
        {
            try
            {
                if (company == null)
                {
                    throw new InvalidOperationException($"Registro da company não encontrado -- id_omega={installAttributes.ClientId}");
                }

                if (useFiscalDocument && company.BillingAddress == null)
                {
                    throw new InvalidOperationException($"Endereço de faturamento não preenchido, selecione um endereço de faturamento na tela de configurações.");
                }

                // The list is created before the early return, so a company without a billing
                // address still produces an empty list rather than null.
                syncData.CompanyAddresses = new List<CompanyAddress>();

                var billingAddress = company.BillingAddress;

                // Reached only when fiscal documents are not used; CompanyAddressesIdsList is then
                // left unchanged.
                if (billingAddress == null)
                {
                    return;
                }

                // Every address sent is flagged as the billing address, since it is the only one
                // included.
                syncData.CompanyAddresses.Add(new CompanyAddress
                {
                    ID = billingAddress.AddressID.ToString(),
                    Address = billingAddress.Address,
                    Number = billingAddress.Number,
                    Complement = billingAddress.Complement,
                    Quarter = billingAddress.Quarter,
                    ZipCode = billingAddress.ZipCode,
                    CityName = billingAddress.CityName,
                    StateName = billingAddress.StateName,
                    CountryName = billingAddress.CountryName,
                    IsAddressCodeFilled = billingAddress.IsAddressCodeFilled,
                    CityID = billingAddress.CityID,
                    StateID = billingAddress.StateID,
                    CountryID = billingAddress.CountryID,
                    CityIbgeCode = billingAddress.CityIbgeCode,
                    CitySiafiCode = billingAddress.CitySiafiCode,
                    StateIbgeCode = billingAddress.StateIbgeCode,
                    CountryBacenCode = billingAddress.CountryBacenCode,
                    IsBillingAddress = 1
                });

                // The id list is filled on every call here, unlike the other fillers that fill it
                // only when lastSync has a value; long.Parse relies on AddressID being numeric.
                syncData.CompanyAddressesIdsList = syncData.CompanyAddresses.Select(a => long.Parse(a.ID)).ToList();
            }
            catch (Exception ex)
            {
                var message = $"Erro ao obter os dados de \"CompanyAddresses\" para enviar para o PDV -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Selects the CFOPs the POS may use, marks one as the NFC-e default, then loads the
        /// transaction natures whose ids match those CFOPs and all CFOP items; it reads
        /// syncData.Companies, so the company must already be filled.
        /// </summary>
        private void FillSyncDataTransactionNaturesAndCfops(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var transactionNatureDataAccess = new TransactionNatureDataAccess(installAttributes, logger);                
                var companyDataAccess = new CompanyDataAccess(installAttributes, logger);

                // Only CFOPs with TransactionNatureID 0 are kept, ordered by descending
                // TransactionNatureCfopID; that order decides which entry is index 0 in the
                // fallback below, e.g. ids 12, 7 and 3 leave 12 first.
                syncData.TransactionNatureTaxCfops = transactionNatureDataAccess.TransactionNatureCfopList().OrderByDescending(t => t.TransactionNatureCfopID).Where(e => e.TransactionNatureID == 0).Select(t => t.ToTransactionNatureTaxCfop()).ToList();

                // First throws when Companies is empty, which the catch turns into the wrapped
                // error; a provider named "CFe" keeps the CfeShow entries, any other name keeps
                // the NfceShow entries.
                if (syncData.Companies.First().NfceProviderName == "CFe")
                {
                    syncData.TransactionNatureTaxCfops = syncData.TransactionNatureTaxCfops.Where(t => t.CfeShow == 1).ToList();
                }
                else
                {
                    syncData.TransactionNatureTaxCfops = syncData.TransactionNatureTaxCfops.Where(t => t.NfceShow == 1).ToList();
                }

                var personAttributeDataAccess = new PersonAttributeDataAccess(installAttributes, logger);
                // The default NFC-e CFOP is read from a person attribute of company 1; when it is
                // absent, cfopDefaultID stays null.
                var personAttributeCfopPadraoNfce = personAttributeDataAccess.Get(1, 73);

                long? cfopDefaultID = null;

                if (personAttributeCfopPadraoNfce != null)
                {
                    cfopDefaultID = personAttributeCfopPadraoNfce != null ? personAttributeCfopPadraoNfce.Value.ToInt32() : 0;
                }

                // The matching CFOP is marked as the NFC-e default when it is among the filtered
                // entries.
                var transactionNatureTaxCfopDefaultNfceId = syncData.TransactionNatureTaxCfops.FirstOrDefault(t => t.TransactionNatureTaxCfopID == cfopDefaultID);
                if (transactionNatureTaxCfopDefaultNfceId != null)
                {
                    transactionNatureTaxCfopDefaultNfceId.NfceDefault = 1;
                }
                else if (syncData.TransactionNatureTaxCfops.Count > 0 && personAttributeCfopPadraoNfce != null && !string.IsNullOrEmpty(personAttributeCfopPadraoNfce.Value))
                {
                    // This repeats the lookup that already returned null, so it finds nothing and
                    // control reaches the branch that marks the first entry.
                    var TransactionNatureId = syncData.TransactionNatureTaxCfops.FirstOrDefault(t => t.TransactionNatureTaxCfopID == cfopDefaultID);
                    if (TransactionNatureId != null)
                    {
                        syncData.TransactionNatureTaxCfops.FirstOrDefault(t => t.TransactionNatureTaxCfopID == cfopDefaultID).NfceDefault = 1;
                    }
                    else if (syncData.TransactionNatureTaxCfops.Count > 0)
                    {
                        // The first entry is the one with the highest TransactionNatureCfopID,
                        // because of the descending order above.
                        syncData.TransactionNatureTaxCfops[0].NfceDefault = 1;
                    }
                }

                // These are TransactionNatureTaxCfopID values, and they are matched against
                // TransactionNatureID below.
                var transactionNatureIds = syncData.TransactionNatureTaxCfops.Select(t => (long)t.TransactionNatureTaxCfopID).ToList();

                if (lastSync.HasValue)
                {
                    syncData.TransactionNaturesIdsList = transactionNatureIds;
                }

                // The full nature list is loaded and filtered in memory, so only natures whose id
                // appears among the kept CFOPs are sent.
                syncData.TransactionNatures = transactionNatureDataAccess.List().Where(x => transactionNatureIds.Contains(x.TransactionNatureID)).Select(t => t.ToTransactionNature()).ToList();

                if (lastSync.HasValue)
                {
                    // The id list now holds only ids that matched an existing nature, so a CFOP id
                    // without a nature is dropped from it.
                    syncData.TransactionNaturesIdsList = syncData.TransactionNatures.Select(a => (long)a.ID).ToList();
                }

                // Items are not filtered by the selected CFOPs or by lastSync; conversions that
                // return null are dropped.
                syncData.TransactionNatureTaxCfopItems = transactionNatureDataAccess.GetCfopItemList().Select(t => t.ToTransactionNatureTaxCfopItem()).Where(t => t != null).ToList();

                if (lastSync.HasValue)
                {
                    syncData.TransactionNatureTaxCfopItemsIdsList = syncData.TransactionNatureTaxCfopItems.Select(a => (long)a.TransactionNatureTaxCfopItemID).ToList();
                }
            }
            catch (Exception ex)
            {
                var message = $"Erro ao obter os dados de \"TransactionNatures\", \"TransactionNatureTaxCfops\" e \"TransactionNatureTaxCfopsItems\" para enviar para o PDV -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Sends tax calculation rules, mapped field by field into the sync model; on an
        /// incremental sync the id list is built from the full list before the records are reloaded
        /// with lastSync.
        /// </summary>
        private void FillSyncDataTaxCalculations(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var taxesCalculations = new TaxCalcDataAccess(installAttributes, logger).List();

                if (lastSync.HasValue)
                {
                    // The ids come from the full, unfiltered list, so they describe every current
                    // rule, while the records sent come from the second query that passes
                    // lastSync.
                    syncData.TaxCalculationsIdsList = taxesCalculations.Select(a => (long)a.TaxCalcID).ToList();
                    // A second instance runs another query; the unfiltered list loaded above is
                    // only used for the ids.
                    taxesCalculations = new TaxCalcDataAccess(installAttributes, logger).List(lastSync);
                }

                // Most fields keep their names; the ICMS mode ids are renamed to NfTaxIcmsSTModeID
                // and NfTaxIcmsModeID in the sync model.
                syncData.TaxCalculations = taxesCalculations.Select(a => new Models.Sync.TaxCalculation
                {
                    TaxCalcID = a.TaxCalcID,
                    NfTaxIcmsSTModeID = a.TaxIcmsSTModeID,
                    NfTaxIcmsModeID = a.TaxIcmsModeID,
                    InvoiceModelID = a.InvoiceModelID,
                    OmegaID = a.OmegaID,
                    StartDate = a.StartDate,
                    EndDate = a.EndDate,
                    Aliquote = a.Aliquote,
                    AliquoteMode = a.AliquoteMode,
                    FixedPrice = a.FixedPrice,
                    AliquoteSubstitution = a.AliquoteSubstitution,
                    Name = a.Name,
                    ActivityCode = a.ActivityCode,
                    TaxationCode = a.TaxationCode,
                    Cnae = a.Cnae,
                    TaxClassID = a.TaxClassID,
                    ItemID = a.ItemID,
                    ItemTypeID = a.ItemTypeID,
                    StateID = a.StateID,
                    StateName = a.StateName,
                    TaxTributeID = a.TaxTributeID,
                    TaxTributeName = a.TaxTributeName,
                    TaxCstID = a.TaxCstID,
                    TaxCstCode = a.TaxCstCode,
                    TaxNcmCodeID = a.TaxNcmCodeID,
                    TaxCfopID = a.TaxCfopID,
                    FcpValue = a.FcpValue,
                    ReductionPercentual = a.ReductionPercentual,
                    AliquotModality = a.AliquotModality,
                    NotTaxPayer = a.NotTaxPayer,
                    EffectiveReductionPercentual = a.EffectiveReductionPercentual,
                    EffectiveTaxAliquote = a.EffectiveTaxAliquote,
                    SubstituteTax = a.SubstituteTax,
                    ExemptionAliquote = a.ExemptionAliquote,
                    TaxExemptionValue = a.TaxExemptionValue,
                    ExemptionCode = a.ExemptionCode,
                    SubstReductionPercentual = a.SubstReductionPercentual,
                    DeferralAliquote = a.DeferralAliquote,
                    PricePreviouslyRetained = a.PricePreviouslyRetained,
                    InHomologation = a.InHomologation,
                    BenefitCode = a.BenefitCode,
                    LastChange = a.LastChange
                }).ToList();
            }
            catch (Exception ex)
            {
                var message = $"Erro ao obter os dados de \"TaxCalculations\" para enviar para o PDV -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Sends users; posKeyControl is not read in this method.
        /// </summary>
        private void FillSyncDataUsers(ref SyncData syncData, DateTime? lastSync, string posKeyControl = null)
        {
            try
            {
                var users = new SyncDataAccess(installAttributes, logger).UserSyncList();

                if (lastSync.HasValue)
                {
                    // The ids are taken before filtering, so they cover every current user even
                    // when only changed ones are sent; long.Parse requires numeric user ids.
                    syncData.UsersIdsList = users.Select(a => long.Parse(a.ID)).ToList();
                }

                if (lastSync.HasValue)
                {
                    // The comparison is strict: a user whose LastChange timestamp equals lastSync
                    // is not sent again.
                    users = users.Where(a => a.LastChange.GetTimestamp() > lastSync.GetTimestamp()).ToList();
                }

                syncData.Users = users;
            }
            catch (Exception ex)
            {
                var message = $"Erro ao obter os dados de \"Users\" para enviar para o PDV -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }

        /// <summary>
        /// Sends clients the same way as users, then always appends the generic consumer client,
        /// also on incremental syncs.
        /// </summary>
        private void FillSyncDataClients(ref SyncData syncData, DateTime? lastSync)
        {
            DateTime? lastSyncValue = lastSync;

            try
            {
                var clients = new SyncDataAccess(installAttributes, logger).ClientSyncList();

                if (lastSyncValue.HasValue)
                {
                    // Taken before filtering and before the generic client is added, so that
                    // client's id is neither parsed nor included in ClientsIdsList.
                    syncData.ClientsIdsList = clients.Select(a => long.Parse(a.ID)).ToList();
                }

                if (lastSyncValue.HasValue)
                {
                    // Only clients changed strictly after lastSync remain; on a full sync every
                    // client is kept.
                    clients = clients.Where(a => a.LastChange.GetTimestamp() > lastSyncValue.GetTimestamp()).ToList();
                }

                syncData.Clients = clients;

                // The generic consumer client is appended to the list returned by ClientSyncList
                // itself, since syncData.Clients refers to that same list.
                syncData.Clients.Add(new Models.Sync.Client()
                {
                    ID = "00000000-0000-0000-0000-000000000000",
                    Name = "Ao consumidor",
                    CPF = "",
                    CNPJ = "",
                    Email = "",
                    PersonType = PersonType.Fisica,
                    Address = null,
                    CityID = 0
                });
            }
            catch (Exception ex)
            {
                // The error message names the Clients section so a failure here can be told apart
                // from the user sync failure above.
                var message = $"Erro ao obter os dados de \"Clients\" para enviar para o PDV -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodInfo.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
