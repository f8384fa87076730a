/*
 * Registers a company with the QFlash partner through an IQFlashClientApi and keeps a local copy
 * of the account in the company's partner config. The constructor loads the partner config and
 * passes it to the client, and throws if that config is missing. RegisterComplete runs the
 * registration in a fixed order: create the company if needed, update it with the main address,
 * register the bank account, then the PJ partners and then the PF partners. It saves the account
 * locally after each successful step and stops at the first failure. Document registration and
 * removal load the stored account, call the remote API, update the matching document slot and save
 * again. Country, state, city and bank lists are cached in instance fields. Company, partner and
 * document changes are also recorded as PartnerTransaction entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.QFlash;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.Business.Partners.QFlash
{
    /// <summary>
    /// Holds per-instance lookup caches, so one instance reuses lists fetched from the partner
    /// across calls.
    /// </summary>
    public class QFlashBusiness : IQFlashBusiness
    {
        private readonly RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Partner-level settings deserialized once in LoadConfig and handed to the client API.
        /// </summary>
        private RalsaZo.Models.Partners.QFlash.Config _config;

        /// <summary>
        /// Shared by MapBankCodeToQFlashBankId and GetBankList, so whichever runs first fills it
        /// for the other.
        /// </summary>
        private List<RalsaZo.Models.Partners.QFlash.BankInfo> qflashBankList;
        private List<RalsaZo.Models.Partners.QFlash.CountryResponse> qflashContryList;
        private List<RalsaZo.Models.Partners.QFlash.StateResponse> qflashStateList;
        private List<RalsaZo.Models.Partners.QFlash.CityResponse> qflashCityList;
        /// <summary>
        /// Country id the cached state list was fetched for; a different country triggers a
        /// refetch.
        /// </summary>
        private string currentQFlashCountryId;
        /// <summary>
        /// State id the cached city list was fetched for; a different state triggers a refetch.
        /// </summary>
        private string currentQFlashStateId;
        private IQFlashClientApi qFlashClientApi;

        public QFlashBusiness(InstallAttributes installAttributes, ILogger logger, IQFlashClientApi qFlashClientApi=null)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            partnersBusiness = new PartnersBusiness(this.installAttributes, logger);
            // A client can be injected; otherwise a QFlashClientApi is built. It must be assigned
            // before LoadConfig, which calls SetConfig on it.
            this.qFlashClientApi = qFlashClientApi ?? new QFlashClientApi(logger);
            // Runs during construction, so a missing or unreadable partner config makes the
            // constructor throw.
            LoadConfig();
        }

        private void LoadConfig()
        {
            var partnerConfig = partnersBusiness.PartnerConfigGet(PartnersEnum.QFlash);
            // Covers both a missing config record and one with empty JSON.
            if (String.IsNullOrEmpty(partnerConfig?.ConfigJson))
            {
                throw new Exception("QFLASH: Partner Configuration is missing.");
            }
            _config = JsonHelper.Deserialize<RalsaZo.Models.Partners.QFlash.Config>(partnerConfig.ConfigJson);
            // A JSON value that deserializes to null gets its own exception, separate from the
            // empty-config case above.
            if (_config == null)
            {
                throw new InvalidOperationException($"Não foi possivel carregar as configuções do {PartnersEnum.QFlash}");
            }

            qFlashClientApi.SetConfig(_config);
        }

        /// <summary>
        /// Never returns null: with no stored company config, or JSON that deserializes to null, it
        /// returns a new empty Account.
        /// </summary>
        private RalsaZo.Models.Partners.QFlash.Account LoadAccount()
        {
            var companyParternerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.QFlash);
            RalsaZo.Models.Partners.QFlash.Account account = null;
            if (!String.IsNullOrEmpty(companyParternerConfig?.ConfigJson))
            {
                account = JsonHelper.Deserialize<RalsaZo.Models.Partners.QFlash.Account>(companyParternerConfig.ConfigJson);
            }

            if (account == null)
            {
                account = new RalsaZo.Models.Partners.QFlash.Account();
            }

            return account;
        }

        public Account AccountGet()
        {
            var account = LoadAccount();
            return account;
        }

        /// <summary>
        /// Every local save goes through AccountClear first, on a copy of the account, so file
        /// contents, the password and the partner flags are never written to the stored config.
        /// </summary>
        private void Save(RalsaZo.Models.Partners.QFlash.Account account)
        {
            // Round-trips the account through JSON to get a separate copy, so clearing fields does
            // not touch the caller's object.
            var copy = JsonHelper.Deserialize<RalsaZo.Models.Partners.QFlash.Account>(
                JsonHelper.Serialize(account, true, false, false));
            AccountClear(copy);
            // Stores the cleared copy as the company's QFlash config, replacing what LoadAccount
            // would read next.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.QFlash,
                JsonHelper.Serialize(copy, true, false, false), null, true);
        }

        /// <summary>
        /// Mutates the given account in place; Save passes it a copy, so the caller's object keeps
        /// its password and file contents; both partner lists must be non-null here.
        /// </summary>
        private void AccountClear(Account account)
        {
            // PF entries lose both beneficiary flags and the contents of both their documents.
            account.CompanyPartnerPfList.ForEach(p =>
                {
                    p.IsFinalBeneficiary = false;
                    p.OwnsParticipationOtherCompanies = false;
                    p.IdentificationDocument.FileContent = null;
                    p.ProofOfResidenceDocument.FileContent = null;
                }
            );
            // PJ entries get the same treatment for their articles of association and turnover
            // proof documents.
            account.CompanyPartnerPjList.ForEach(p =>
                {
                    p.IsFinalBeneficiary = false;
                    p.OwnsParticipationOtherCompanies = false;
                    p.ArticleOfAssociationDocument.FileContent = null;
                    p.TurnoverProofDocument.FileContent = null;
                }
            );

            // Remove password before saving
            account.password = null;
        }

        public RalsaZo.Models.Common.ServiceResult<Account> RegisterComplete(Account account,string password)
        {
            // All three flags must end up true for IsRegistrationComplete to be set.
            bool hasEmpresaId = false;
            bool hasBank = false;
            bool hasPartner = false;

            ServiceResult serviceResult;

            // With no empresa_id the company is saved locally before the remote call, so the
            // entered data survives a failed registration; the password is set only after that
            // save.
            if (String.IsNullOrEmpty(account.empresa_id))
            {
                Save(account);

                // The password is set only after the first Save. It is then sent to
                // RegisterNewCompany and stays on the account until the AccountClear at the end.
                account.password = password;
                var newCompany = qFlashClientApi.RegisterNewCompany(account);
                if (!newCompany.Success)
                {
                    // Returns before empresa_id is assigned, so the saved local copy keeps an
                    // empty empresa_id and the next call will try creation again.
                    return ServiceResult<Account>.BuildFail(newCompany);
                }

                hasEmpresaId = true;
                account.empresa_id = newCompany.Result;
                // Persists the new empresa_id right away, so a later step's failure does not lose
                // it.
                Save(account);
                SavePartnerTransaction(account.empresa_id,
                    "RegisterNewCompany empresaId: " + account.empresa_id + "  Name: " + account.CorporateName +
                    "  CNPJ: " + account.CNPJ, null);
            }
            else
            {
                // An account that already has an empresa_id skips creation but still goes through
                // the update below.
                hasEmpresaId = true;
            }


            // Atualiza os principais dados no QFlash
            serviceResult = RegisterUpdate(account);
            // A failed update stops registration before the bank and partner steps.
            if (!serviceResult.Success)
            {
                return ServiceResult<Account>.BuildFail(serviceResult);
            }


            // An agency number starts a new bank registration. The returned id overwrites any
            // previous BankAccountId.
            if (account.BankAcount != null && !String.IsNullOrEmpty(account.BankAcount.AgencyNumber))
            {
                var bankAccountResult = RegisterCompanyBankAccount(account.empresa_id, account.BankAcount);
                if (!bankAccountResult.Success)
                {
                    return ServiceResult<Account>.BuildFail(bankAccountResult);
                }

                hasBank = true;
                account.BankAcount.BankAccountId = bankAccountResult.Result;
                Save(account);
            }
            else
            {
                // With no agency number, the bank step counts only if an earlier run already
                // stored a BankAccountId.
                hasBank = account.BankAcount != null && !String.IsNullOrEmpty(account.BankAcount.BankAccountId);
            }


            // Partners are sent one at a time, with a local save after each success. A failure
            // part-way leaves earlier partners registered and saved.
            if (account.CompanyPartnerPjList != null && account.CompanyPartnerPjList.Count > 0)
            {
                foreach (CompanyPartnerPJ partnerPj in account.CompanyPartnerPjList)
                {
                    var partnerPjResult = RegisterLegalEntityPartner(account.empresa_id, partnerPj);
                    if (!partnerPjResult.Success)
                    {
                        return ServiceResult<Account>.BuildFail(partnerPjResult);
                    }

                    Save(account);
                }
            }


            // PF partners are processed after all PJ partners. A PJ failure means no PF partner is
            // attempted.
            if (account.CompanyPartnerPfList != null && account.CompanyPartnerPfList.Count > 0)
            {
                foreach (CompanyPartnerPF partnerPF in account.CompanyPartnerPfList)
                {
                    var legalEntityResult = RegisterIndividualPartner(account.empresa_id, partnerPF);
                    if (!legalEntityResult.Success)
                    {
                        return ServiceResult<Account>.BuildFail(legalEntityResult);
                    }

                    Save(account);
                }
            }



            // With no partners at all, hasPartner stays false and the registration cannot be
            // marked complete.
            if ((account.CompanyPartnerPfList?.Count ?? 0) + (account.CompanyPartnerPjList?.Count ?? 0) > 0)
            {
                // Reads PartnerId on the account's own list entries, not on the results returned
                // above. For example, one PF with a PartnerId and an empty PJ list gives true &&
                // true, which is true.
                hasPartner = (account.CompanyPartnerPfList?.All(
                     p => !String.IsNullOrEmpty(p.PartnerId)
                     ) ?? true) &&
                     (account.CompanyPartnerPjList?.All(
                            p => !String.IsNullOrEmpty(p.PartnerId)
                        )
                        ?? true);
            }
         

            // Conclui Registro
            account.IsRegistrationComplete = hasEmpresaId && hasBank && hasPartner;


            // After this final save the password and per-partner file contents are also cleared
            // from the returned account through AccountClear.
            Save(account);
            // Runs after the save, so it only changes the object returned to the caller.
            AccountClear(account);

            return ServiceResult<Account>.BuildSuccess(account);
        }

        /// <summary>
        /// Sends the company's main registered address, with country, state and city turned into
        /// partner ids.
        /// </summary>
        private ServiceResult RegisterUpdate(Account account)
        {
            var companyAddressBusiness = new RalsaZo.Business.Configuration.CompanyAddressBusiness(installAttributes, logger);
            var mainAddress = companyAddressBusiness.Get(null, true, false, false);

            // Resolves the country first; the state lookup needs its id, and the city lookup needs
            // the state id.
            string qFlashCountryId = MapCountryToQFlashCountryId("BR");
            // The state is matched by its UF acronym against the partner's state list for that
            // country.
            string qFlashStateId = MapStateToQFlashStateId(mainAddress.StateUF, qFlashCountryId);
            string qFlashCityID = MapCityToQFlashCityId(mainAddress.City, qFlashStateId);

            var serviceResult = qFlashClientApi.UpdateCompanyRegister(account,
                mainAddress.ZipCode,
                mainAddress.StreetName,
                mainAddress.StreetNumber,
                mainAddress.AddressComplement,
                mainAddress.Quarter,
                qFlashCountryId,
                qFlashStateId,
                qFlashCityID);
            // Logged only on success, keyed by empresa_id.
            if (serviceResult.Success)
            {
                SavePartnerTransaction(account.empresa_id,
                "RegisterUpdate empresaId: " + account.empresa_id + "  Name: " + account.CorporateName +
                "  CNPJ: " + account.CNPJ, null);
            }
                                
            return serviceResult;
        }

        /// <summary>
        /// An empty PartnerId means the partner is new and is created remotely; otherwise the
        /// existing remote partner is updated under that id.
        /// </summary>
        public ServiceResult<CompanyPartnerPJ> RegisterLegalEntityPartner(string empresaId, CompanyPartnerPJ pj)
        {
            ServiceResult<RalsaZo.Models.Partners.QFlash.CompanyPartnerPJ> serviceResult;
            if (String.IsNullOrEmpty(pj.PartnerId))
            {
                serviceResult = qFlashClientApi.RegisterLegalEntityPartner(empresaId, pj);
            }
            else
            {
                serviceResult = qFlashClientApi.UpdateLegalEntityPartner(empresaId, pj, pj.PartnerId);
            }

            // The transaction is keyed and described from the returned partner, not from the input
            // object.
            if (serviceResult.Success)
            {
                SavePartnerTransaction(serviceResult.Result.PartnerId,
                    "RegisterLegalEntityPartner partnerId: " + serviceResult.Result.PartnerId + "  empresaId: " + empresaId + "  PJ Name: " + serviceResult.Result.CorporateName +
                    "  CNPJ: " + serviceResult.Result.CNPJ, null);
            }

            return serviceResult;
        }

        /// <summary>
        /// Resolves every location id before choosing create or update, so both remote calls
        /// receive the same ids.
        /// </summary>
        public ServiceResult<CompanyPartnerPF> RegisterIndividualPartner(string empresaId, CompanyPartnerPF pf)
        {
            string qFlashCountryId = MapCountryToQFlashCountryId("BR");
            string qFlashAddressStateId = MapStateToQFlashStateId(pf.AddressState, qFlashCountryId);
            string qFlashAddressCityId = MapCityToQFlashCityId(pf.AddressCity, qFlashAddressStateId);

            // An empty BirthState falls back to the address state id and skips a second state
            // lookup.
            string qFlashBirthStateId = String.IsNullOrEmpty(pf.BirthState) ? qFlashAddressStateId : MapStateToQFlashStateId(pf.BirthState, qFlashCountryId);

            ServiceResult<CompanyPartnerPF> serviceResult;
            if (String.IsNullOrEmpty(pf.PartnerId))
            {
                serviceResult = qFlashClientApi.RegisterIndividualPartner(empresaId, pf, qFlashBirthStateId, qFlashCountryId, qFlashAddressStateId, qFlashAddressCityId);
            }
            else
            {
                serviceResult = qFlashClientApi.UpdateIndividualPartner(empresaId, pf, qFlashBirthStateId, qFlashCountryId, qFlashAddressStateId, qFlashAddressCityId, pf.PartnerId);
            }

            // The log entry carries the partner's name and CPF taken from the returned result.
            if (serviceResult.Success)
            {
                SavePartnerTransaction(serviceResult.Result.PartnerId,
                    "RegisterIndividualPartner partnerId: " + serviceResult.Result.PartnerId + "  empresaId: " + empresaId + "  PF Name: " + serviceResult.Result.Name +
                    "  CPF: " + serviceResult.Result.CPF, null);
            }

            return serviceResult;
        }

        /// <summary>
        /// Translates the local bank code into the partner's bank id before registering the
        /// account.
        /// </summary>
        private ServiceResult<string> RegisterCompanyBankAccount(
            string empresaId,
            RalsaZo.Models.Partners.QFlash.BankAccount bankAccount)
        {
            // Converte bancoId para QFlash Api
                        string qFlashBankId = MapBankCodeToQFlashBankId(bankAccount.BankCode);
            // A code missing from the partner's bank list fails locally, without any remote call.
            if (qFlashBankId == null)
            {
                return ServiceResult<string>.BuildFail("Código do banco invállido");
            }

            // Chama a Api QFlash para registrar a conta
            var serviceResult = qFlashClientApi.RegisterAuthorizedBank(empresaId, bankAccount, qFlashBankId);
            // On success the result holds the new bank account id, which RegisterComplete stores
            // in BankAccountId.
            return serviceResult;
        }

        /// <summary>
        /// Validates the category text for the owner type, uploads the document, and records the
        /// returned id and filename in the matching slot of the stored account.
        /// </summary>
        public ServiceResult<Account> RegisterLegalDocument(string resourceId, DocumentoResourceOwner resource, string category,
            Document document)
        {
            RalsaZo.Models.Partners.QFlash.Account account = LoadAccount();
            // Only one of these two is parsed, depending on the owner. The other stays 0 and is
            // passed to UpdateAccountDocument unused.
            PfDocumentCategoryEnum pfDocumentCategory = 0;
            PjDocumentCategoryEnum pjDocumentCategory = 0;

            // PF documents need a PF category name and at least one PF partner.
            if (resource == DocumentoResourceOwner.pessoa_fisica)
            {
                if (!Enum.TryParse<PfDocumentCategoryEnum>(category, out pfDocumentCategory))
                {
                    return ServiceResult<Account>.BuildFail(
                        "Categoria de documento para PF é inválida " + category);
                }

                if (account.CompanyPartnerPfList.Count == 0)
                {
                    return ServiceResult<Account>.BuildFail(
                        "Documento para PF mas não há nenhum sócio PF.");
                }
            }
            else
            {
                // Every non-PF owner, including the company itself (conta_pj), must use a PJ
                // category name.
                if (!Enum.TryParse<PjDocumentCategoryEnum>(category, out pjDocumentCategory))
                {
                    return ServiceResult<Account>.BuildFail(
                        "Categoria de documento para PJ é inválida " + category);
                }

                // The partner-count check applies only to PJ partners; company documents need no
                // partner.
                if (resource == DocumentoResourceOwner.socio_pj)
                {
                    if (account.CompanyPartnerPjList.Count == 0)
                    {
                        return ServiceResult<Account>.BuildFail(
                            "Documento para PJ mas não há nenhum sócio PJ.");
                    }
                }
            }

            // Chama API para salvar o documento na conta do cliente QFlash
            var serviceResult = qFlashClientApi.RegisterLegalDocument(resourceId, resource, category, document);

            // A failed upload returns before the stored account is read or changed.
            if (!serviceResult.Success)
            {
                return ServiceResult<Account>.BuildFail(serviceResult);
            }

            // The returned id and download URL are written back onto the caller's document object.
            document.documentId = serviceResult.Result.id;
            document.DocumentUrl = serviceResult.Result.url_download;

            SavePartnerTransaction(serviceResult.Result.id,
                $"RegisterLegalDocument resourceId: {resourceId}  resource: {resource}  category: {category}  Filename: {document.FileName} DocumentId: {document.documentId} URL: {document.DocumentUrl}", null);

            
            // Atualiza a conta. Add o documento na conta do respectivo sócio.
            account = UpdateAccountDocument(account, resource, resourceId, pjDocumentCategory, pfDocumentCategory, document, serviceResult.Result.id);

            // Grava a conta localmente
            Save(account);

            // The account is saved and returned even when UpdateAccountDocument found no matching
            // partner and changed nothing.
            return ServiceResult<Account>.BuildSuccess(account);

        }

        /// <summary>
        /// The transaction is recorded before the remote delete, and the local slot is cleared
        /// whatever that call returns.
        /// </summary>
        public Account RemoveLegalDocument(string documentId)
        {
            RalsaZo.Models.Partners.QFlash.Account account = LoadAccount();

            // Keyed by the document id, with the empresa_id of the stored account in the message.
            SavePartnerTransaction(documentId,
                "RemoveLegalDocument empresaId: " + account.empresa_id, null);
            // Chama API para apagar o documento na conta do cliente QFlash
            qFlashClientApi.RemoveLegalDocument(documentId);

            // Atualiza a conta. Remove o documento na conta do respectivo sócio.
            account = RemoveAccountDocument(account, documentId);

            // Grava a conta localmente
            Save(account);

            return account;
        }

        /// <summary>
        /// Refetches the city list only when none is cached or the state differs from the last
        /// fetched one. For example, SP followed by RJ fetches twice, and SP twice fetches once.
        /// </summary>
        private string MapCityToQFlashCityId(string city, string qFlashStateId)
        {
            if (qflashCityList == null || qFlashStateId != currentQFlashStateId)
            {
                qflashCityList = qFlashClientApi.GetCityList(qFlashStateId); 
                currentQFlashStateId = qFlashStateId;
            }

            // Both names pass through RemoveDiacritics and are then compared ignoring case under
            // the current culture.
            var qFlashCity = qflashCityList.FirstOrDefault(x =>
                String.Equals(x.nome.RemoveDiacritics(), city.RemoveDiacritics(), StringComparison.CurrentCultureIgnoreCase));
            var qFlashCityId = qFlashCity.id;

            return qFlashCityId;
        }

        /// <summary>
        /// Same caching as the city lookup, keyed by country id.
        /// </summary>
        private string MapStateToQFlashStateId(string state, string qflashCountryId)
        {
            if (qflashStateList == null || currentQFlashCountryId != qflashCountryId)
            {
                qflashStateList = qFlashClientApi.GetStateList(qflashCountryId);
                currentQFlashCountryId = qflashCountryId;
            }

            // The state argument is compared with each entry's acronimo, ignoring case; for
            // example, "sp" matches "SP".
            var qflashState = qflashStateList.FirstOrDefault(
                x => String.Equals(x.acronimo, state, StringComparison.CurrentCultureIgnoreCase));
            var qflashStateId = qflashState.id;
            return qflashStateId;
        }

        /// <summary>
        /// The country list is fetched once per instance and never refreshed.
        /// </summary>
        private string MapCountryToQFlashCountryId(string country)
        {
            if (qflashContryList == null)
            {
                qflashContryList = qFlashClientApi.GetCountryList();
            }

            // The lookup matches the literal "BR" rather than the country argument.
            var qflashCountry =
                qflashContryList.FirstOrDefault(x => String.Equals(x.sigla, "BR", StringComparison.CurrentCultureIgnoreCase));
            var qflashCountryId = qflashCountry.id;

            return qflashCountryId;
        }

        /// <summary>
        /// Returns null when the code is absent, which RegisterCompanyBankAccount turns into a
        /// failure.
        /// </summary>
        private string MapBankCodeToQFlashBankId(string bankCode)
        {
            if (qflashBankList == null)
            {
                qflashBankList = qFlashClientApi.GetBankList();
            }

            // The codigo comparison is an exact, case-sensitive string equality.
            if (qflashBankList.FirstOrDefault(x => x.codigo == bankCode) == null)
                return null;
            var qFlashBankId = qflashBankList.FirstOrDefault(x => x.codigo == bankCode).id;
            return qFlashBankId;
        }

        /// <summary>
        /// Picks the slot from the owner and category. For a partner owner, resourceId must equal
        /// that partner's PartnerId.
        /// </summary>
        private Account UpdateAccountDocument(Account account, DocumentoResourceOwner resource, string resourceId,
            PjDocumentCategoryEnum pjDocumentCategory, PfDocumentCategoryEnum pfDocumentCategory, Document document, string documentId)
        {
            // For the company itself, the turnover declaration has its own slot. Every other PJ
            // category lands in the articles-of-association slot and keeps that category.
            if (resource == DocumentoResourceOwner.conta_pj)
            {
                if (pjDocumentCategory == PjDocumentCategoryEnum.declaracao_faturamento)
                {
                    account.TurnoverProofDocument = CopyDocumentInfo(account.TurnoverProofDocument, document,
                        documentId);
                }
                else
                {
                    account.ArticleOfAssociationDocument = CopyDocumentInfo(account.ArticleOfAssociationDocument, document,
                        documentId);
                    account.ArticleOfAssociationDocumentCategory = pjDocumentCategory;
                }
            }
            else if (resource == DocumentoResourceOwner.socio_pj)
            {
                // A missing partner is logged and the account is returned unchanged, without
                // throwing.
                var companyPartnerPJ = account.CompanyPartnerPjList.Find(p => p.PartnerId == resourceId);
                if (companyPartnerPJ == null)
                {
                    logger.WriteError(null, "RegisterLegalDocument PJ Não encontrado", "Documento para PJ mas não foi encontrado PJ com resourceId " + resourceId, 
                        MethodBase.GetCurrentMethod(), null);
                    return account;
                }
                // Same slot choice as the company branch, applied to the matching PJ partner.
                if (pjDocumentCategory == PjDocumentCategoryEnum.declaracao_faturamento)
                {
                    companyPartnerPJ.TurnoverProofDocument = CopyDocumentInfo(companyPartnerPJ.TurnoverProofDocument, document,
                        documentId);
                }
                else
                {
                    companyPartnerPJ.ArticleOfAssociationDocument = CopyDocumentInfo(companyPartnerPJ.ArticleOfAssociationDocument,
                        document, documentId);
                    companyPartnerPJ.ArticleOfAssociationDocumentCategory = pjDocumentCategory;
                }
            }
            else if (resource == DocumentoResourceOwner.pessoa_fisica)
            {
                var companyPartnerPF = account.CompanyPartnerPfList.Find(p => p.PartnerId == resourceId);
                if (companyPartnerPF == null)
                {
                    logger.WriteError(null, "RegisterLegalDocument PF Não encontrado", "Documento para PF mas não foi encontrado PF com resourceId " + resourceId, 
                        MethodBase.GetCurrentMethod(), null);
                    return account;
                }
                // Proof of address has its own slot. Every other PF category is stored as the
                // identification document.
                if (pfDocumentCategory == PfDocumentCategoryEnum.comprovante_endereco)
                {
                    companyPartnerPF.ProofOfResidenceDocument = CopyDocumentInfo(companyPartnerPF.ProofOfResidenceDocument, document,
                        documentId);
                }
                else
                {
                    companyPartnerPF.IdentificationDocument = CopyDocumentInfo(companyPartnerPF.IdentificationDocument,
                        document, documentId);
                }
            }

            return account;
        }

        /// <summary>
        /// Only the first slot whose documentId matches is cleared.
        /// </summary>
        private Account RemoveAccountDocument(Account account, string documentId)
        {
            // ClearDocumentInfoIfMatch returns false on a match, so the chain stays true only when
            // nothing matched. Short-circuiting then skips the rest of the slots once one is
            // cleared.
            if (ClearDocumentInfoIfMatch(account.ArticleOfAssociationDocument, documentId) == true
                && ClearDocumentInfoIfMatch(account.TurnoverProofDocument, documentId) == true
                && account.CompanyPartnerPfList.All(pf =>
                    ClearDocumentInfoIfMatch(pf.ProofOfResidenceDocument, documentId) == true 
                    && ClearDocumentInfoIfMatch(pf.IdentificationDocument, documentId) == true
                )
                && account.CompanyPartnerPjList.All(pj =>
                    ClearDocumentInfoIfMatch(pj.ArticleOfAssociationDocument, documentId) == true
                    && ClearDocumentInfoIfMatch(pj.TurnoverProofDocument, documentId) == true
                )
            )
            {
                // Reached only when no slot in the account or its partners held the document id.
                logger.WriteError(null, "Document Not Fount", string.Format("DocumentId {0} not found for install {1}"
                    , documentId
                    , installAttributes.ClientId
                ), MethodBase.GetCurrentMethod(), null
                );
            }

            return account;
        }

        /// <summary>
        /// Creates the slot when absent. It copies name and type from the source and takes the id
        /// from the separate parameter, leaving the slot's other fields untouched.
        /// </summary>
        private Document CopyDocumentInfo(Document document, Document documentSource, string documentId)
        {
            if (document == null)
            {
                document = new Document();
            }

            document.FileName = documentSource.FileName;
            document.FileType = documentSource.FileType;
            document.documentId = documentId;
            return document;
        }
        /// <summary>
        /// The inverted return value, true meaning "not matched", is what the All/&amp;&amp; chain
        /// in RemoveAccountDocument depends on.
        /// </summary>
        private bool ClearDocumentInfoIfMatch(Document document, string documentId)
        {
            // A null slot counts as no match.
            if (document != null && document.documentId == documentId)
            {
                document.documentId = null;
                document.FileName = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each entry gets a fresh GUID and is marked neither paid nor canceled. The message is
        /// stored, with a prefix, in TransactionCpfCnpj.
        /// </summary>
        private void SavePartnerTransaction(string externalReference, string message, string jsonResponse)
        {
            var partnerTransaction = new PartnerTransaction
            {
                TransactionID = Guid.NewGuid().ToString(),
                PartnerID = PartnersEnum.QFlash,
                ExternalReference = externalReference,
                IsPayed = false,
                IsCanceled = false,
                TransactionCpfCnpj = "QFlash Registration Update: " + message,
                JsonResponse = jsonResponse
            };

            // A new transaction business object is created for each record.
            var partnerTransactionsBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            partnerTransactionsBusiness.Save(partnerTransaction);
        }

        /// <summary>
        /// Exposes the cached partner bank list as Bank values built from id, codigo and nome.
        /// </summary>
        public ServiceResult<List<RalsaZo.Models.Partners.QFlash.Bank>> GetBankList()
        {
            if (qflashBankList == null)
            {
                qflashBankList = qFlashClientApi.GetBankList();
            }

            // A null result from the client is reported as a failure. Because null is not cached,
            // the next call fetches again.
            if (qflashBankList == null)
            {
                return ServiceResult<List<RalsaZo.Models.Partners.QFlash.Bank>>.BuildFail("Consulta de bancos falhou!");
            }
            return ServiceResult<List<RalsaZo.Models.Partners.QFlash.Bank>>.BuildSuccess(qflashBankList.Select(b=> new Bank(b.id, b.codigo, b.nome)).ToList());
        }

    }
}
