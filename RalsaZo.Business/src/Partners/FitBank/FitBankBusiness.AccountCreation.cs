/*
 * Opens and updates a company's FitBank account from an InviteForm and stores the outcome as a
 * UserConfig. Each account path looks up the CNPJ data and aborts with an exception when none
 * comes back. It then builds a request from the form plus that data, calls apiClient and checks
 * the response. Only after those checks does it write the config through SaveConfig and return
 * GetConfig. The update paths find the stored partner config by a TaxNumber fragment of its JSON
 * and overlay new values on it. Helpers map a company name to a CompanyTypeEnum, fill the form
 * from a hosted certificate, and turn a form's XML into an uploaded PDF report.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Common.Enums;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using System.Drawing.Imaging;
using RalsaZo.Models.General;
using RalsaZo.Business.General;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Business.Partners.FitBank {
    public partial class FitBankBusiness {
        /// <summary>
        /// Opens a limited account: the company and responsible person are sent to AccountCreate,
        /// and the returned RequestIdentifier becomes both AccountKey and RequestIdentifier of a
        /// new UserConfig with AccountType 1. A null CNPJ lookup, a failed call or a missing
        /// identifier throws before anything is saved.
        /// </summary>
        public UserConfig CreateLimited(InviteForm inviteForm) {
            var data = new AccountLimitedRequest {
                Mail = inviteForm.Responsible.Mail,
                PersonName = inviteForm.Name.RemoveDiacritics().RemoveSpecialCharacters(),
                TaxNumber =inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                ValidationType = 1,
                WasSigned = true,
                SignatureDate = installAttributes.GetNow(),
                Persons = new List<PersonLimitedAccount>()
            };

            // The responsible person is built here but is added to Persons only after the CNPJ
            // lookup succeeds.
            var personData = new PersonLimitedAccount {
                Name = inviteForm.Responsible.Name.RemoveDiacritics().RemoveSpecialCharacters(),
                TaxNumber = inviteForm.Responsible.TaxNumber.GetNumericCharacters().Trim(),
                Mail = inviteForm.Responsible.Mail,
                PersonRoleType = 2,
                PubliclyExposedPerson = false
            };

            // The lookup uses the TaxNumber already normalised on the request; a null result
            // aborts before any API call is made.
            var cnpjdata = new CnpjServiceBusiness(logger).GetCnpjData(data.TaxNumber);
            if (cnpjdata == null) {
                throw new Exception("Cnpj inválido ou não encontrado.");
            }
            data.Persons.Add(personData);
            // ConstitutionDate falls back to the install's current time when the CNPJ data has no
            // SinceDate, and is sent as two-digit day, two-digit month and four-digit year
            // separated by slashes.
            data.ConstitutionDate = (cnpjdata.SinceDate ?? this.installAttributes.GetNow()).ToString("dd/MM/yyyy");
            // The company type comes from the last word of the registered name; see
            // GetCompanyType.
            data.CompanyType = GetCompanyType(cnpjdata.Name);

            var result = apiClient.AccountCreate(data);
            // A null response counts as a failure; the prefix text and the response are handed to
            // GetApiErrorMessage to form the exception message.
            if (result == null || !result.Success) {
                throw new Exception(GetApiErrorMessage("Erro ao criar conta", result));
            }
            else if (String.IsNullOrEmpty(result.RequestIdentifier)) {
                throw new Exception(GetApiErrorMessage("Erro ao criar conta", result, "AccountKey não retornada"));
            }
            // LegalNature is copied only when the lookup supplies one, so a value already on the
            // form survives an empty result; the form is then stored inside the config.
            if (!String.IsNullOrEmpty(cnpjdata.LegalNature)) {
                inviteForm.LegalNature = cnpjdata.LegalNature;
            }

            var config = new UserConfig() {
                InstallID = this.installAttributes.ClientId,
                TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                AccountKey = result.RequestIdentifier,
                InviteForm = inviteForm,
                AccountType = 1,
                RequestIdentifier = result.RequestIdentifier,
                Source = SourceTypeEnum.TRANSFER
            };

            // Persisting happens only after every check has passed; the method returns what
            // GetConfig yields after the save, not the local config object.
            SaveConfig(config, "CreateLimited");
            return GetConfig();
        }
        /// <summary>
        /// Updates a limited account's registration data through ChangePersonInfo and merges the
        /// result into the stored config, or into a fresh one when none is found. Unlike
        /// CreateLimited, the CNPJ lookup receives the form's tax number as entered, without digit
        /// extraction.
        /// </summary>
        private UserConfig UpdatePersonLimitedAccount(InviteForm inviteForm) {
            var cnpjdata = new CnpjServiceBusiness(logger).GetCnpjData(inviteForm.TaxNumber);
            if (cnpjdata == null) {
                throw new Exception("Cnpj inválido ou não encontrado.");
            }
            // The stored partner config is found by matching the literal fragment
            // "TaxNumber":"<value>" inside the JSON, using the form value reduced to digits,
            // which is how it is saved. When no config is found, a new one is started below.
            var configPartner = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBankConfig, $"\"TaxNumber\":\"{inviteForm.TaxNumber.OnlyNumbers().Trim()}\"");

            // Four entries carry the responsible's mail, the cleaned company name, the
            // constitution date and the company type, each tagged with the type code shown.
            var personInfos = new List<PersonInfo>();
            personInfos.Add(new PersonInfo { PersonInfoType = 1, PersonInfoValue = inviteForm.Responsible.Mail });
            personInfos.Add(new PersonInfo { PersonInfoType = 18, PersonInfoValue = inviteForm.Name.RemoveDiacritics().RemoveSpecialCharacters() });
            personInfos.Add(new PersonInfo {
                PersonInfoType = 15,
                PersonInfoValue = (cnpjdata?.SinceDate ?? this.installAttributes.GetNow()).ToString("dd/MM/yyyy")
            });
            // cnpjdata was null-checked above, so GetCompanyType receives the lookup's name; the
            // enum is sent as its member name via ToString.
            personInfos.Add(new PersonInfo { PersonInfoType = 17, PersonInfoValue = this.GetCompanyType(cnpjdata.Name).ToString() });

            var parameters = new ChangePersonInfoRequest {
                TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                PersonInfos = personInfos,
                WasSigned = true,
                SignatureDate = installAttributes.GetNow()
            };

            // The failure rules match account creation: a null response, an unsuccessful one or a
            // missing RequestIdentifier throws before the config is touched.
            var response = apiClient.ChangePersonInfo(parameters);

            if (response == null || !response.Success) {
                throw new Exception(GetApiErrorMessage("Erro ao atualizar conta", response));
            } else if (String.IsNullOrEmpty(response.RequestIdentifier)) {
                throw new Exception(GetApiErrorMessage("Erro ao atualizar conta", response, "AccountKey não retornada"));
            }

            // Deserialising the stored JSON keeps every field not reassigned below, such as
            // RequestIdentifier, at its saved value.
            var config = configPartner?.ConfigJson != null ? configPartner.ConfigJson.Deserialize<UserConfig>() : new UserConfig();
            config.InstallID = installAttributes.ClientId;
            config.TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim();
            // AccountKey is replaced by the identifier returned from this update call.
            config.AccountKey = response.RequestIdentifier;
            config.InviteForm = inviteForm;
            config.AccountType = 1;
            config.DocumentsSended = true;
            config.Source = SourceTypeEnum.TRANSFER;

            // config.InviteForm refers to the same object as inviteForm, so this LegalNature write
            // shows on both.
            if (!String.IsNullOrEmpty(cnpjdata.LegalNature)) {
                config.InviteForm.LegalNature = cnpjdata.LegalNature;
            }
            config.InviteForm = inviteForm;
            SaveConfig(config, "UpdatePersonLimitedAccount");
            return GetConfig();
        }
        /// <summary>
        /// Opens a full account via AccountFull and stores a new UserConfig with AccountType 2.
        /// Unlike the limited flow, success is judged by AccountKey in the response rather than by
        /// RequestIdentifier.
        /// </summary>
        private UserConfig CreateFull(InviteForm inviteForm) {
            var companyBusiness = new CompanyBusiness(installAttributes, logger);
            var company = companyBusiness.Get(false);

            var data = new AccountCreateRequest {
                PersonName = inviteForm.Name.RemoveDiacritics().RemoveSpecialCharacters(),

                TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                Mail = inviteForm.Responsible.Mail,
                WasSigned = true,
                SignatureDate = installAttributes.GetNow(),

            };


            var cnpjdata = new CnpjServiceBusiness(logger).GetCnpjData(data.TaxNumber);
            if (cnpjdata == null) {
                throw new Exception("Cnpj inválido ou não encontrado.");
            }

            // A single person is sent with role 3 and a fixed nationality; the responsible's name
            // goes out as typed, without the diacritic cleanup applied to the company name.
            data.Persons = new List<RalsaZo.Models.Partners.FitBank.Person>() { {new RalsaZo.Models.Partners.FitBank.Person {
                    Name = inviteForm.Responsible.Name,
                    Mail = inviteForm.Responsible.Mail,
                    PersonRoleType = 3,
                    TaxNumber = inviteForm.Responsible.TaxNumber.GetNumericCharacters(),
                    Nationality = "Brasileiro",
                    PubliclyExposedPerson = false
                }
            } };

            var response = apiClient.AccountFull(data);
            if (response == null || !response.Success) {
                throw new Exception(GetApiErrorMessage("Erro ao criar conta completa", response));
            }
            else if (String.IsNullOrEmpty(response.AccountKey)) {
                throw new Exception(GetApiErrorMessage("Erro ao criar conta completa", response, "AccountKey não retornada"));
            }
            if (!String.IsNullOrEmpty(cnpjdata.LegalNature)) {
                inviteForm.LegalNature = cnpjdata.LegalNature;
            }
            // AccountKey was checked to be non-empty above, so the config receives the key
            // returned by AccountFull.
            var config = new UserConfig() {
                InstallID = this.installAttributes.ClientId,
                TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                AccountKey = response?.AccountKey ?? Guid.NewGuid().ToString(),
                InviteForm = inviteForm,
                AccountType = 2,
                DocumentsSended = true,
                Source = SourceTypeEnum.TRANSFER

            };
            // The config is saved only after the response has been checked, so a failed or empty
            // create leaves no stored config.
            SaveConfig(config, "CreateFull");
            return GetConfig();
        }
        /// <summary>
        /// Updates a full account through ChangePersonInfo, sending the company name, the mail and
        /// the responsible's name, then overlays the stored config and sets AccountType 3.
        /// </summary>
        private UserConfig UpdatePersonFullAccount(InviteForm inviteForm) {
            var companyBusiness = new CompanyBusiness(installAttributes, logger);
            var company = companyBusiness.Get(false);

            var cnpjdata = new CnpjServiceBusiness(logger).GetCnpjData(inviteForm.TaxNumber);
            if (cnpjdata == null) {
                throw new Exception("Cnpj inválido ou não encontrado.");
            }

            // This is the same lookup as in UpdatePersonLimitedAccount, matching the digit-only
            // TaxNumber fragment in the stored JSON.
            var configPartner = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBankConfig, $"\"TaxNumber\":\"{inviteForm.TaxNumber.OnlyNumbers().Trim()}\"");

            var personInfos = new List<PersonInfo>();
            personInfos.Add(new PersonInfo { PersonInfoType = 18, PersonInfoValue = inviteForm.Name.RemoveDiacritics().RemoveSpecialCharacters() });
            personInfos.Add(new PersonInfo { PersonInfoType = 1, PersonInfoValue = inviteForm.Responsible.Mail });
            // A null responsible name is sent as an empty string rather than null.
            personInfos.Add(new PersonInfo { PersonInfoType = 11, PersonInfoValue = inviteForm.Responsible.Name??"" });
            var parameters = new ChangePersonInfoRequest {
                TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                PersonInfos = personInfos,
                WasSigned = true,
                SignatureDate = installAttributes.GetNow()
            };

            var response = apiClient.ChangePersonInfo(parameters);
            if (response == null || !response.Success) {
                throw new Exception(GetApiErrorMessage("Erro ao atualiza conta completa", response));
            }
            else if (String.IsNullOrEmpty(response.RequestIdentifier)) {
                throw new Exception(GetApiErrorMessage("Erro ao atualizar conta completa", response, "AccountKey não retornada"));
            }

            // If the lookup returns no config or one with null ConfigJson, a new UserConfig starts here,
            // so fields not set below keep their defaults and earlier stored values are lost.
            var config = configPartner?.ConfigJson != null ? configPartner.ConfigJson.Deserialize<UserConfig>() : new UserConfig();
            config.InstallID = installAttributes.ClientId;
            config.TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim();
            // RequestIdentifier was checked to be non-empty above, so AccountKey takes the
            // identifier from this call.
            config.AccountKey = response?.RequestIdentifier ?? Guid.NewGuid().ToString();
            config.InviteForm = inviteForm;
            config.AccountType = 3;
            config.DocumentsSended = true;
            config.Source = SourceTypeEnum.TRANSFER;

            if (!String.IsNullOrEmpty(cnpjdata.LegalNature)) {
                config.InviteForm.LegalNature = cnpjdata.LegalNature;
            }
            // As in CreateFull, the config is persisted only after the response has been checked,
            // so a failed update stores nothing.
            SaveConfig(config, "UpdatePersonFullAccount");
            return GetConfig();
        }
        /// <summary>
        /// Sends the full company and responsible profile, with documents, through
        /// PersonDataUpdate, then uploads the documents and saves the existing config with
        /// AccountType 3. Unlike the other update paths, it requires a stored config and throws
        /// when none is found or its JSON is null.
        /// </summary>
        public UserConfig PersonDataUpdate(InviteForm inviteForm) {

            var cnpjdata = new CnpjServiceBusiness(logger).GetCnpjData(inviteForm.TaxNumber);
            if (cnpjdata == null) {
                throw new Exception("Cnpj inválido ou não encontrado.");
            }

            var configPartner = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBankConfig, $"\"TaxNumber\":\"{inviteForm.TaxNumber.OnlyNumbers().Trim()}\"");
            if (configPartner == null) {
                throw new Exception("Configuração não encontrada");
            } else if (configPartner.ConfigJson == null) {
                throw new Exception("Configuração invalida");
            }

            // The config is read before the API call, so a missing one fails early; it is modified
            // only after the response has been handled.
            var config = configPartner.ConfigJson.Deserialize<UserConfig>();

            var companyBusiness = new CompanyBusiness(installAttributes, logger);
            var company = companyBusiness.Get(false);

            // Nickname comes from the company record's AlternativeName. The company PhoneNumber
            // passes through GetNumericCharacters, while the person's phone below is sent
            // unchanged.
            var data = new PersonDataUpdateRequest {
                PersonName = inviteForm.Name.RemoveDiacritics().RemoveSpecialCharacters(),
                PhoneNumber = inviteForm.Responsible.Phone.GetNumericCharacters(),
                TaxNumber = inviteForm.TaxNumber.GetNumericCharacters().Trim(),
                Mail = inviteForm.Responsible.Mail,
                Nickname = company.AlternativeName.RemoveDiacritics().RemoveSpecialCharacters(),

                IsCompany = true,
                WasSigned = true,
                SignatureDate = installAttributes.GetNow()
            };
            data.CompanyType = this.GetCompanyType(cnpjdata.Name);
            // OrderBy on IsMain ? 0 : 1 puts main CNAE entries first and keeps list order
            // otherwise, because OrderBy is stable; an empty list yields "Varejo".
            data.CompanyActivity = cnpjdata.CnaeList.OrderBy(x => x.IsMain ? 0 : 1).FirstOrDefault()?.Description ?? "Varejo";
            data.ConstitutionDate = (cnpjdata.SinceDate ?? this.installAttributes.GetNow()).ToString("dd/MM/yyyy");
            data.Nationality = "BRA";

            data.CompanyActivity = null;
            // Monthly income is taken from CompanyAverageRevenueGet rather than from the form.
            data.MonthlyIncome = CompanyAverageRevenueGet();
            // A null or empty complement is sent as an empty string, and State is the text of
            // BirthState; the other address fields are passed as the form holds them.
            data.Addresses = new List<RalsaZo.Models.Partners.FitBank.Address>(){new RalsaZo.Models.Partners.FitBank.Address(){
                  AddressLine = inviteForm.Address.AddressLine,
                  AddressLine2 = inviteForm.Address.AddressLine2,
                  ZipCode = inviteForm.Address.ZipCode.GetNumericCharacters(),
                  Neighborhood = inviteForm.Address.Neighborhood,
                  CityName = inviteForm.Address.CityName,
                  State = inviteForm.Address.BirthState.ToString(),
                  Country = inviteForm.Address.Country,
                  Complement = string.IsNullOrEmpty(inviteForm.Address.Complement) ? "" : inviteForm.Address.Complement,
                  Reference = inviteForm.Address.Reference,
                  CityCode = inviteForm.Address.CityCode,
                  AddressType = 0

            }};

            // A responsible role type of zero or less on the form falls back to 2.
            data.Persons = new List<RalsaZo.Models.Partners.FitBank.Person>() { {new RalsaZo.Models.Partners.FitBank.Person {
                                Name = inviteForm.Responsible.Name,
                                PersonName = inviteForm.Responsible.Name,
                                Nickname = inviteForm.Responsible.Name,
                                PersonRoleType = inviteForm.Responsible.PersonRoleType > 0 ? inviteForm.Responsible.PersonRoleType : 2,
                                MotherFullName = inviteForm.Responsible.MotherFullName,
                                TaxNumber = inviteForm.Responsible.TaxNumber.GetNumericCharacters(),
                                Nationality = inviteForm.Responsible.Nationality,
                                Mail = inviteForm.Responsible.Mail,
                                PhoneNumber = inviteForm.Responsible.Phone,
                                IdentityDocument = inviteForm.Responsible.TaxNumber.GetNumericCharacters(),
                                BirthDate = inviteForm.Responsible.BirthDate,

                      }
                  } };

            // Personal documents are attached only when both front and back are present; with one
            // side alone, the person carries no documents.
            if (inviteForm.PersonalDocumentFront != null && inviteForm.PersonalDocumentBack != null) {
                // Enum.Parse without ignoreCase is case-sensitive, so each extension is trimmed
                // and lowercased before it is matched to a DocumentFormatEnum name, and an
                // unmatched extension throws ArgumentException before the API call.
                // TypePersonalDocument 1 sends Visible for the front and VisibleBack for the back;
                // any other value sends HiddenInHandPhoto and Proof. Each document gets a fresh
                // GUID key.
                data.Persons.FirstOrDefault().PersonDocuments = new List<RalsaZo.Models.Partners.FitBank.Document>() {
                          new RalsaZo.Models.Partners.FitBank.Document { DocumentFile = inviteForm.PersonalDocumentFront.Base64Document,
                          DocumentFormat=(int)Enum.Parse(typeof(DocumentFormatEnum), inviteForm.PersonalDocumentFront.FileExtension.Trim().ToLower()),
                          DocumentName=inviteForm.PersonalDocumentFront.DocumentType.ToString(),
                          DocumentType = (int)(inviteForm.TypePersonalDocument== 1 ?  DocumentTypeEnum.Visible : DocumentTypeEnum.HiddenInHandPhoto),
                          Description=inviteForm.PersonalDocumentFront.DocumentType.ToString(),
                          ExpirationDate=null,
                          DocumentKey= Guid.NewGuid().ToString()
                          },
                          new RalsaZo.Models.Partners.FitBank.Document { DocumentFile = inviteForm.PersonalDocumentBack.Base64Document,
                          DocumentFormat=(int)Enum.Parse(typeof(DocumentFormatEnum), inviteForm.PersonalDocumentBack.FileExtension.Trim().ToLower()),
                          DocumentName=inviteForm.PersonalDocumentBack.DocumentType.ToString(),
                         DocumentType = (int)(inviteForm.TypePersonalDocument== 1 ? DocumentTypeEnum.VisibleBack : DocumentTypeEnum.Proof),
                          Description=inviteForm.PersonalDocumentBack.DocumentType.ToString(),
                          ExpirationDate=null,
                          DocumentKey= Guid.NewGuid().ToString()}
                  };
            }

            // Documents is always a list, left empty when neither a social contract nor an address
            // proof is given.
            data.Documents = new List<RalsaZo.Models.Partners.FitBank.Document>();

            if (inviteForm.SocialContract != null) {
                data.Documents.Add(new RalsaZo.Models.Partners.FitBank.Document {
                    DocumentFile = inviteForm.SocialContract.Base64Document,
                    DocumentFormat = (int)Enum.Parse(typeof(DocumentFormatEnum), inviteForm.SocialContract.FileExtension.Trim().ToLower()),
                    DocumentName = inviteForm.SocialContract.DocumentType.ToString(),
                    DocumentType = (int)DocumentTypeEnum.ActionsContract,
                    Description = inviteForm.SocialContract.DocumentType.ToString(),
                    ExpirationDate = null,
                    DocumentKey = Guid.NewGuid().ToString()
                });
            }


            if (inviteForm.AddressProof != null) {
                data.Documents.Add(new RalsaZo.Models.Partners.FitBank.Document {
                    DocumentFile = inviteForm.AddressProof.Base64Document,
                    DocumentFormat = (int)Enum.Parse(typeof(DocumentFormatEnum), inviteForm.AddressProof.FileExtension.Trim().ToLower()),
                    DocumentName = inviteForm.AddressProof.DocumentType.ToString(),
                    DocumentType = (int)DocumentTypeEnum.AddressProof,
                    Description = inviteForm.AddressProof.DocumentType.ToString(),
                    ExpirationDate = null,
                    DocumentKey = Guid.NewGuid().ToString()
                });
            }

            var response = apiClient.PersonDataUpdate(data);
            // A failed response whose message contains the "Apenas contas Limitadas/Legadas podem
            // ser atualizadas" text is tolerated, and the method goes on to upload and save; any
            // other failure throws.
            if (response == null || !response.Success) {
                var error = GetApiErrorMessage("Erro ao atualizar conta completa", response);
                if (!error.Contains("Apenas contas Limitadas/Legadas podem ser atualizadas")) {
                    throw new Exception(error);
                }
            }


            // Each present document is uploaded with AmazonHelper.UploadText, and its
            // Base64Document is replaced by the upload's return value, so the config saved below
            // holds that value instead of the raw content. The null checks are per document, so a
            // lone front or back is uploaded even though it was not sent to the API.
            if (inviteForm.PersonalDocumentFront != null) {
                // Each file name is "fitbank-AccountFull" plus the DocumentType, a dash,
                // DateTime.Now.Ticks and ".txt", so names differ between calls made at different
                // ticks.
                inviteForm.PersonalDocumentFront.Base64Document = AmazonHelper.UploadText(AmazonHelper.S3Places.Assets, installAttributes.ClientId, $"fitbank-AccountFull{inviteForm.PersonalDocumentFront.DocumentType.ToString()}-{DateTime.Now.Ticks}.txt", inviteForm.PersonalDocumentFront.Base64Document);

            }
            if (inviteForm.PersonalDocumentBack != null) {
                inviteForm.PersonalDocumentBack.Base64Document = AmazonHelper.UploadText(AmazonHelper.S3Places.Assets, installAttributes.ClientId, $"fitbank-AccountFull{inviteForm.PersonalDocumentBack.DocumentType.ToString()}-{DateTime.Now.Ticks}.txt", inviteForm.PersonalDocumentBack.Base64Document);
            }
            if (inviteForm.AddressProof != null) {
                inviteForm.AddressProof.Base64Document = AmazonHelper.UploadText(AmazonHelper.S3Places.Assets, installAttributes.ClientId, $"fitbank-AccountFull{inviteForm.AddressProof.DocumentType.ToString()}-{DateTime.Now.Ticks}.txt", inviteForm.AddressProof.Base64Document);

            }

            if (inviteForm.SocialContract != null) {
                inviteForm.SocialContract.Base64Document = AmazonHelper.UploadText(AmazonHelper.S3Places.Assets, installAttributes.ClientId, $"fitbank-AccountFull{inviteForm.SocialContract.DocumentType.ToString()}-{DateTime.Now.Ticks}.txt", inviteForm.SocialContract.Base64Document);

            }
            if (!String.IsNullOrEmpty(cnpjdata.LegalNature)) {
                inviteForm.LegalNature = cnpjdata.LegalNature;
            }

            // When deserialisation yielded null, these assignments are skipped and the null goes
            // to SaveConfig as is.
            if (config != null) {
                config.InviteForm = inviteForm;
                config.AccountType = 3;
            }


            SaveConfig(config, "PersonDataUpdate");

            return GetConfig();
        }
        /// <summary>
        /// Maps the last space-separated word of a company name, cleaned and uppercased, to a
        /// CompanyTypeEnum. For "ACME COMERCIO LTDA" the last word is "LTDA", giving LTDA, and
        /// "ACME ME" gives EPP. An unknown suffix, an empty name, or a name ending in a space
        /// (whose last split element is empty) falls to the default MEI. A null name throws.
        /// </summary>
        private CompanyTypeEnum GetCompanyType(string companyName) {
            var split = companyName.Split(' ');
            switch (split[split.Length - 1].RemoveDiacritics().RemoveSpecialCharacters().ToUpper().Trim()) {
                case "SS":
                    return CompanyTypeEnum.OtherCompany;
                case "SA":
                    return CompanyTypeEnum.SA;
                case "LTDA":
                    return CompanyTypeEnum.LTDA;
                case "ME":
                    return CompanyTypeEnum.EPP;
                case "MEI":
                    return CompanyTypeEnum.MEI;
                case "EIRELI":
                    return CompanyTypeEnum.EIRELI;
                default:
                    return CompanyTypeEnum.MEI;
            }
        }
        /// <summary>
        /// Fills the form from the install's hosted certificate when the fiscal config enables one;
        /// otherwise it returns and leaves the form untouched.
        /// </summary>
        private void CheckCertificate(InviteForm inviteForm) {
            var fiscalConfig = new FiscalDataAccess(installAttributes, logger).Get();
            if (!fiscalConfig.UseHostedCertificate) { return; }
            try {

                // Any exception from loading or parsing, including the expiry exception below, is
                // caught and only sets HasValidCertificate to false, leaving Name and TaxNumber as
                // they were.
                var certLocal = AmazonHelper.GetInstallCertificate(installAttributes.ClientId, fiscalConfig.HostedCertificateFile, fiscalConfig.HostedCertificatePassword);
                if (certLocal.NotAfter < DateTime.Now) {
                    throw new Exception("Certificado expirado");
                }
                // Takes the first comma-separated subject part containing "CN", keeps what follows
                // '=' and splits it on ':' into name and number, so "CN=EMPRESA X:<digits>" gives
                // "EMPRESA X" and "<digits>". With no CN part, the fallback "=:" yields two empty
                // strings, which fails the CNPJ check below. A CN without ':' throws
                // IndexOutOfRangeException, which the catch turns into an invalid certificate.
                var split = (certLocal.Subject.Split(',').Where(x => x.Contains("CN")).FirstOrDefault() ?? "=:").Split('=')[1].Split(':');
                var organizationalUnit = certLocal.Subject.Split(',').Where(x => x.Contains("OU")).FirstOrDefault() ?? " ";
                // A certificate is rejected when its number is not a valid CNPJ or its OU part
                // contains "PF"; rejection clears Name and TaxNumber as well as setting the flag
                // to false.
                if (!Library.Validation.IsCnpj(Library.Text.GetNumericCharacters(split[1].Trim())) || organizationalUnit.Contains("PF")) {
                    this.logger.WriteEvent($"{organizationalUnit} Não é valido para abertura de conta");
                    inviteForm.TaxNumber = "";
                    inviteForm.Name = "";
                    inviteForm.HasValidCertificate = false;
                    return;
                }
                inviteForm.HasValidCertificate = true;
                inviteForm.Name = split[0].Trim();
                inviteForm.TaxNumber = Library.Text.GetNumericCharacters(split[1]).Trim();
            }
            catch {
                inviteForm.HasValidCertificate = false;
                return;
            }
        }
        /// <summary>
        /// Serialises the form to XML and passes the XML text through Sign. The result is converted
        /// to HTML and then to a PDF titled "KYC Report", and the method returns what
        /// UploadByteArray gives for the uploaded "kyc.pdf".
        /// </summary>
        private string SimpleKYC(RalsaZo.Models.Partners.FitBank.InviteForm inviteForm) {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(RalsaZo.Models.Partners.FitBank.InviteForm));
            using (var stream = new MemoryStream()) {
                serializer.Serialize(stream, inviteForm);
                // Serialize leaves the stream positioned at its end, so it must be rewound for
                // XmlDocument.Load to read the content just written.
                stream.Position = 0;

                var xmlDocument = new XmlDocument();
                xmlDocument.Load(stream);

                var signed = Sign(xmlDocument.OuterXml);
                var pdfBytes = PDF.HtmlToPdf(this.TransformXMLToHTML(signed), "KYC Report");
                return AmazonHelper.UploadByteArray(AmazonHelper.S3Places.Menu, installAttributes.ClientId, "kyc.pdf", pdfBytes);
            }
        }
    }
}
