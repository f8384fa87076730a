/*
 * Manages partner configuration at three levels: partner-wide, per company install and per point
 * of sale. It checks the install and partner IDs and passes the work to PartnersDataAccess. A
 * Redis copy of the install's company config list is kept, and each company-level write or delete
 * shown here removes it before touching the database. OnBoarding does two things. First, when no
 * install exists for a CNPJ-derived domain, it registers the partner company through the remote
 * register service. Then, acting as that install, it stores the company data, address, fiscal and
 * NFe settings and a hosted certificate, and returns the install's token. The generic "Ex" methods
 * wrap stored rows in typed views of their JSON.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;
using System.Collections.Generic;
using Dapper;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using RestSharp;
using RalsaZo.Library;
using RalsaZo.Models.Register;
using RalsaZo.Library;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Common;
using System.Linq;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Partners
{
    public class PartnersBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Cache key template for one install's company config list. The {0} takes
        /// installAttributes.ClientId, so ClientId 42 gives "CompanyPartnerConfigList_42" and
        /// installs never share a cached list.
        /// </summary>
        private const string CACHE_COMPANY_PARTNER_CONFIG_LIST = "CompanyPartnerConfigList_{0}";

        readonly PartnersDataAccess partnersDataAccess;

        /// <summary>
        /// A null argument is replaced by a fake install built from install ID 0, so this object
        /// always has attributes to check against.
        /// </summary>
        public PartnersBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            if (installAttributes == null)
            {
                this.installAttributes = InstallAttributes.CreateFake(0, "3thpart");
            }
            else
                this.installAttributes = installAttributes;

            this.logger = logger;
            partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
        }


        /// <summary>
        /// Both guards run before any query: ClientId 0 or PartnersEnum.Notvalid throws a plain
        /// Exception. Whatever the data layer returns is passed back, including null.
        /// </summary>
        public PartnerConfig PartnerConfigGet(PartnersEnum partnerID)
        {
            if (this.installAttributes.ClientId == 0)
            {
                throw new Exception("Invalid InstallID (installAttributes.ClientId = 0)");
            }

            if (partnerID == PartnersEnum.Notvalid)
            {
                throw new Exception("Invalid PartnerID (partnerID = 0)");
            }

            return partnersDataAccess.PartnerConfigGet(partnerID);
        }

        /// <summary>
        /// Unlike PartnerConfigGet, this never returns null. When no row exists, a blank config
        /// holding only the partner ID is wrapped, so callers can fill it in and save it later.
        /// </summary>
        public PartnerConfigEx<T> PartnerConfigGetEx<T>(PartnersEnum partnerID) where T : class
        {
            if (this.installAttributes.ClientId == 0)
            {
                throw new Exception("Invalid InstallID (installAttributes.ClientId = 0)");
            }

            if (partnerID == PartnersEnum.Notvalid)
            {
                throw new Exception("Invalid PartnerID (partnerID = 0)");
            }

            PartnerConfig config = partnersDataAccess.PartnerConfigGet(partnerID);

            if (config == null)
            {
                config = new PartnerConfigEx<T>();
                config.PartnerID = partnerID;
            }

            return new PartnerConfigEx<T>(config);
        }


        /// <summary>
        /// Only the install guard applies here, so any partner value, including Notvalid, reaches
        /// the data layer.
        /// </summary>
        public CompanyPartnerConfig CompanyPartnerConfigGet(PartnersEnum partnerID)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid InstallID (installAttributes.ClientId = 0)");

            return partnersDataAccess.CompanyPartnerConfigGet(partnerID);
        }

        /// <summary>
        /// Runs no guard at all, so a ClientId of 0 is passed straight through.
        /// </summary>
        public CompanyPartnerConfig CompanyPartnerConfigGetByConfigKey(PartnersEnum partnerID, string configKey)
        {
            return partnersDataAccess.CompanyPartnerConfigGetByConfigKey(partnerID, configKey);
        }

        /// <summary>
        /// Like PartnerConfigGetEx, a missing row becomes a blank config stamped with the partner
        /// ID and the current ClientId, so the typed view points at this install.
        /// </summary>
        public CompanyPartnerConfigEx<T> CompanyPartnerConfigGetEx<T>(PartnersEnum partnerID) where T : class, new()
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid InstallID (installAttributes.ClientId = 0)");

            CompanyPartnerConfig config = partnersDataAccess.CompanyPartnerConfigGet(partnerID);

            if (config == null)
            {
                config = new CompanyPartnerConfigEx<T>();
                config.PartnerID = partnerID;
                config.InstallID = installAttributes.ClientId;
            }

            return new CompanyPartnerConfigEx<T>(config);
        }


        /// <summary>
        /// Deletes the cached list before writing, so the next CompanyPartnerConfigList call
        /// reloads from the database. It then re-reads the row, so the caller gets what was stored
        /// rather than the arguments. If the save throws, the cache is already gone, which only
        /// costs a reload.
        /// </summary>
        public virtual CompanyPartnerConfig CompanyPartnerConfigSave(PartnersEnum partnerID, string configJson, string credentialJson = null, bool active = true)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            RedisHelper.DeleteCache(logger, string.Format(CACHE_COMPANY_PARTNER_CONFIG_LIST, installAttributes.ClientId));

            partnersDataAccess.CompanyPartnerConfigSave(partnerID, configJson, credentialJson, active);

            return partnersDataAccess.CompanyPartnerConfigGet(partnerID);
        }


        /// <summary>
        /// Same steps as the overload above, with the partner, JSON, credentials and active flag
        /// taken from the object. The result is a fresh read, not the argument.
        /// </summary>
        public virtual CompanyPartnerConfig CompanyPartnerConfigSave(CompanyPartnerConfig companyPartnerConfig)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            RedisHelper.DeleteCache(logger, string.Format(CACHE_COMPANY_PARTNER_CONFIG_LIST, installAttributes.ClientId));

            partnersDataAccess.CompanyPartnerConfigSave(companyPartnerConfig.PartnerID, companyPartnerConfig.ConfigJson, companyPartnerConfig.CredentialJson, companyPartnerConfig.Active);

            return partnersDataAccess.CompanyPartnerConfigGet(companyPartnerConfig.PartnerID);
        }

        /// <summary>
        /// Same as the overload above, but the re-read row comes back wrapped in the typed view for
        /// T.
        /// </summary>
        public virtual CompanyPartnerConfigEx<T> CompanyPartnerConfigSaveEx<T>(CompanyPartnerConfig companyPartnerConfig) where T : class, new()
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            RedisHelper.DeleteCache(logger, string.Format(CACHE_COMPANY_PARTNER_CONFIG_LIST, installAttributes.ClientId));

            partnersDataAccess.CompanyPartnerConfigSave(companyPartnerConfig.PartnerID, companyPartnerConfig.ConfigJson, companyPartnerConfig.CredentialJson, companyPartnerConfig.Active);

            return new CompanyPartnerConfigEx<T>(partnersDataAccess.CompanyPartnerConfigGet(companyPartnerConfig.PartnerID));
        }

        /// <summary>
        /// Passes a single key name and value to the data layer instead of a whole JSON document.
        /// Cache clearing and the re-read follow the same order as the saves.
        /// </summary>
        public virtual CompanyPartnerConfig ChangeConfigJsonSave(PartnersEnum partnerID, string nameKey, string jsonValue)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            RedisHelper.DeleteCache(logger, string.Format(CACHE_COMPANY_PARTNER_CONFIG_LIST, installAttributes.ClientId));

            partnersDataAccess.ChangeConfigJsonSave(partnerID, nameKey, jsonValue);

            return partnersDataAccess.CompanyPartnerConfigGet(partnerID);
        }


        /// <summary>
        /// Writes the partner-level config, which is not in the cached CompanyPartnerConfig list,
        /// so no cache entry is deleted. The install guard still applies.
        /// </summary>
        public PartnerConfig PartnerConfigSave(PartnersEnum partnerID, string configJson)
        {
            if (this.installAttributes.ClientId == 0)
            {
                throw new Exception("Invalid Operation");
            }

            partnersDataAccess.PartnerConfigSave(partnerID, configJson);

            return partnersDataAccess.PartnerConfigGet(partnerID);

        }

        /// <summary>
        /// The data layer returns a number; only a value above zero counts as enabled.
        /// </summary>
        public bool CompanyPartnerEnabled(PartnersEnum partnerID)
        {
            return partnersDataAccess.CompanyPartnerEnabled(partnerID) > 0;
        }

        /// <summary>
        /// The cache is cleared before the delete, in the same order the saves use.
        /// </summary>
        public void CompanyPartnerConfigDelete(PartnersEnum partnerID)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            RedisHelper.DeleteCache(logger, string.Format(CACHE_COMPANY_PARTNER_CONFIG_LIST, installAttributes.ClientId));
            partnersDataAccess.CompanyPartnerConfigDelete(partnerID);

        }

        /// <summary>
        /// Cache-aside read. Unless forceClearCache is set, Redis is tried first. On a miss (null)
        /// or a forced refresh, the list is loaded from the database and written back for 60
        /// minutes. A forced call therefore also replaces the cached copy for later callers. Only
        /// null counts as a miss, so an empty list from the database is handed to SetCache too.
        /// </summary>
        public List<CompanyPartnerConfig> CompanyPartnerConfigList(bool forceClearCache = false)
        {
            string key = string.Format(CACHE_COMPANY_PARTNER_CONFIG_LIST, installAttributes.ClientId);
            List<CompanyPartnerConfig> list = null;
            if (!forceClearCache) { 
                list = RedisHelper.GetCache<List<CompanyPartnerConfig>>(this.logger, key); 
            }
            if (list == null)
            { 
                list = partnersDataAccess.CompanyPartnerConfigList(); 
                RedisHelper.SetCache<List<CompanyPartnerConfig>>(this.logger, key, list, TimeSpan.FromMinutes(60)); 
            }
            return list;
        }

        /// <summary>
        /// This POS-filtered overload neither reads nor writes the Redis entry.
        /// </summary>
        public List<CompanyPartnerConfig> CompanyPartnerConfigList(int? posId)
        {
            return partnersDataAccess.CompanyPartnerConfigList(posId);
        }

      

        public CompanyPartnerConfig CompanyPartnerConfigByJsonParameterGet(PartnersEnum partnerID, string jsonParameter, string partnerConfigValue)
        {
            if (installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            return partnersDataAccess.CompanyPartnerConfigByJsonParameterGet(partnerID, jsonParameter, partnerConfigValue);
        }

        public List<PartnerConfig>PartnerList(List<int> ids)
        {
            return partnersDataAccess.PartnerList(ids);
        }



        /// <summary>
        /// Faz o onboarding do cliente
        /// </summary>
        /// <param name="sourceID">Id da Origem</param>
        /// <returns>token</returns>
        public string OnBoarding(RalsaZo.Models.Partners.InvoiceIssuer.PartnerCompany partnerCompany, int sourceID)
        {
            // A null CNPJ is rejected first, before GetNumericCharacters is called on it. The
            // validity check then sees only the digits, so a formatted CNPJ with dots, slash and
            // dash is accepted.
            if (partnerCompany.CNPJ == null)
                throw new InvalidOperationException("Problemas ao iniciar o processo de onboarding -- CNPJ não preenchido");

            if (!Library.Validation.IsCnpj((partnerCompany.CNPJ.GetNumericCharacters())))
                throw new InvalidOperationException("Problemas ao iniciar o processo de onboarding -- CNPJ inválido");

            Install install = null;
            // The domain is "pii" followed by the CNPJ digits; "12.345.678/0001-95" gives
            // "pii12345678000195". A later call with the same CNPJ finds the install created here
            // and skips registration.
            string domain = string.Format("pii{0}", partnerCompany.CNPJ.GetNumericCharacters());

            int? installId = new InstallBusiness(installAttributes, logger).GetInstallIDByDomain(domain);
            // Registration path: two POSTs to the register service, startRegister and then
            // createInstall. The second sends the lead ID and token returned by the first.
            if (!installId.HasValue)
            {

                install = new Install();
                install.Name = partnerCompany.Responsable;
                install.Email = partnerCompany.Email;
                install.Domain = domain;
                install.Password = Application.GeneratePassword();
                install.SourceID = sourceID;
                install.Confirmed = true;
                install.IsMobile = false;
                string data = string.Empty;
                RestRequest request = null;
                RestResponse response = null;


                // The base URL comes from the logger's AppSettings when they hold at least one
                // entry, otherwise from application configuration. A missing value becomes an
                // empty string, which the Uri constructor rejects with UriFormatException.
                string url = ( logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1) ?
                    Library.Configuration.GetString("UrlRegister")
                    : Library.Configuration.GetStringFromDictionary(logger.AppSettings, "UrlRegister");
                url = url ?? "";
                var client = new RestClient(new Uri(url));
                client.AddDefaultHeader("Content-Type", "application/json");

                data = install.Serialize(true, false, true);
                request = new RestRequest("/startRegister", Method.Post);
                request.AddJsonBody(data, "application/json");

                response = client.Execute(request);
                // On a failed HTTP call, an empty body gives a generic error. Otherwise the body
                // is read as BaseResponse, and errorMessage is shown when present, falling back to
                // message.
                if (!response.IsSuccessful)
                {
                    if (string.IsNullOrEmpty(response.Content))
                        throw new Exception("Problemas ao iniciar o processo de onboarding -- Erro não especificado.");

                    var errorResponse = response.Content.Deserialize<RalsaZo.Models.Register.BaseResponse>();
                    throw new Exception($"Problemas ao iniciar o processo de onboarding -- {(!string.IsNullOrEmpty(errorResponse.errorMessage) ? errorResponse.errorMessage : errorResponse.message)}");
                }

                var startRegisterResponse = response.Content.Deserialize<RalsaZo.Models.Register.StartRegisterResponse>();

                // A successful HTTP reply can still report failure through its success flag. That
                // case gets the same message rules as a failed call.
                if (!startRegisterResponse.success)
                {
                    if (string.IsNullOrEmpty(response.Content))
                        throw new Exception("Problemas ao iniciar o processo de onboarding -- Erro não especificado.");

                    var errorResponse = response.Content.Deserialize<RalsaZo.Models.Register.BaseResponse>();
                    throw new Exception($"Problemas ao iniciar o processo de onboarding -- {(!string.IsNullOrEmpty(errorResponse.errorMessage) ? errorResponse.errorMessage : errorResponse.message)}");
                }

                // The company, address and lead fields are added only after startRegister, so that
                // call sent just the contact, domain, password, source and flags. DatabaseID 1 and
                // SegmentID 4 are the same for every install created here.
                install.RegisterLeadID = startRegisterResponse.registerLeadID;
                install.Token = startRegisterResponse.token;
                install.OfficialName = partnerCompany.Name;
                install.AlternativeName = partnerCompany.AlternativeName;
                install.Cnpj = partnerCompany.CNPJ.GetNumericCharacters();
                install.Phone = partnerCompany.Phone;
                install.DatabaseID = 1;
                install.SegmentID = 4;
                install.ExternalCode = partnerCompany.CompanyLegacyCode;
                install.StreetName = partnerCompany.CompanyAddress.Address;
                install.StreetNumber = partnerCompany.CompanyAddress.Number;
                install.AddressComplement = partnerCompany.CompanyAddress.Complement;
                install.Quarter = partnerCompany.CompanyAddress.Quarter;
                install.City = partnerCompany.CompanyAddress.CityName;
                install.StateUF = partnerCompany.CompanyAddress.StateName;
                install.ZipCode = partnerCompany.CompanyAddress.ZipCode;
                install.Country = partnerCompany.CompanyAddress.CountryName;

                client.AddDefaultHeader("Content-Type", "application/json");
                data = install.Serialize(true, false, true);
                request = new RestRequest("/createInstall", Method.Post);
                request.AddJsonBody(data, "application/json");

                response = client.Execute(request);

                if (!response.IsSuccessful)
                {
                    if (string.IsNullOrEmpty(response.Content))
                        throw new Exception("Problemas ao iniciar o processo de onboarding -- Erro não especificado.");

                    var errorResponse = response.Content.Deserialize<RalsaZo.Models.Register.BaseResponse>();
                    throw new Exception($"Problemas ao iniciar o processo de onboarding -- {(!string.IsNullOrEmpty(errorResponse.errorMessage) ? errorResponse.errorMessage : errorResponse.message)}");
                }

                // createInstall answers with the lead, which carries the new InstallID.
                install.InstallID = response.Content.Deserialize<RalsaZo.Models.General.RegisterLead>().InstallID;

            }

            // A new registration leaves install populated from the local object, with InstallID
            // taken from the createInstall response. Only the lookup path loads InstallID and
            // Token from the stored install.
            if (install == null && installId.HasValue)
            {
                // Lookup path: only InstallID, Token and Domain are loaded, which is all the code
                // below needs.
                RalsaZo.Models.RalsaZoMain.Install storedInstall = new InstallBusiness(installAttributes, logger).Get(installId.Value);
                install = new Install()
                {
                    InstallID = storedInstall.InstallID,
                    Token = storedInstall.Token,
                    Domain = storedInstall.Domain
                };
            }


            // Everything saved from here on is written as the onboarded install, not under this
            // object's installAttributes.
            InstallAttributes partnerInstallAttributes = InstallAttributes.CreateFake(install.InstallID, install.Domain);

            CompanyConfiguration companyConfiguration = new CompanyConfiguration();
            companyConfiguration.OfficialName = partnerCompany.Name;
            companyConfiguration.AlternativeName = partnerCompany.AlternativeName;
            companyConfiguration.Email = partnerCompany.Email;
            companyConfiguration.Phone = partnerCompany.Phone;
            companyConfiguration.Cnpj = partnerCompany.CNPJ;
            companyConfiguration.Ie = partnerCompany.IE;
            companyConfiguration.Im = partnerCompany.IM;

            RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress companyAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress();
            // Every onboarded company gets address ID 1.
            companyAddress.AddressID = 1;
            companyAddress.StreetName = partnerCompany.CompanyAddress.Address;
            companyAddress.StreetNumber = partnerCompany.CompanyAddress.Number;
            companyAddress.AddressComplement = partnerCompany.CompanyAddress.Complement;
            companyAddress.Quarter = partnerCompany.CompanyAddress.Quarter;
            companyAddress.City = partnerCompany.CompanyAddress.CityName;
            companyAddress.StateUF = partnerCompany.CompanyAddress.StateName;
            companyAddress.ZipCode = partnerCompany.CompanyAddress.ZipCode;
            companyAddress.Country = partnerCompany.CompanyAddress.CountryName;


            RalsaZo.Models.Fiscal.Fiscal fiscal = new RalsaZo.Models.Fiscal.Fiscal();

            fiscal.FiscalRecipientEmail = partnerCompany.Email;
            fiscal.SendInvoiceEmail = false;
            fiscal.IsCnpjActive = true;
            fiscal.TaxRegimeID = partnerCompany.TaxRegime;
            fiscal.CrtID = partnerCompany.CrtNumber;


            // This check comes after registration. A missing certificate or password therefore
            // throws after the install already exists, and a retry with the same CNPJ takes the
            // lookup path.
            if (string.IsNullOrEmpty(partnerCompany.Certificate) || string.IsNullOrEmpty(partnerCompany.CertificatePassword))
            {
                throw new Exception("Problemas ao atualizar dados do emitente -- Certificado inválido");
            }

            // The Base64 certificate is decoded and uploaded under a random lowercase GUID name
            // ending in ".pfx", in the onboarded install's media area. The fiscal settings keep
            // that file name and the password.
            byte[] certificado = partnerCompany.Certificate.FromBase64ToByteArray();
            string certificateFileName = Guid.NewGuid().ToString().ToLower() + ".pfx";

            AmazonHelper.UploadByteArray(AmazonHelper.S3Places.MediaClients, partnerInstallAttributes.ClientId, certificateFileName, certificado);

            fiscal.UseHostedCertificate = true;
            fiscal.HostedCertificateFile = certificateFileName;
            fiscal.HostedCertificatePassword = partnerCompany.CertificatePassword;


            RalsaZo.Models.Configuration.FiscalNfe fiscalNfe = new RalsaZo.Models.Configuration.FiscalNfe();
            fiscalNfe.UseNfe = true;
            fiscalNfe.CrtID = partnerCompany.CrtNumber;
            fiscalNfe.NfeInvoiceNumber = partnerCompany.InvoiceNumber;
            fiscalNfe.NfeInvoiceSerie = partnerCompany.InvoiceSerie;
            fiscalNfe.NfePrintOrientationID = partnerCompany.InvoicePrintOrientation;
            fiscalNfe.NfeDefaultAdditionalInformation = partnerCompany.InvoiceAdditionalInformation;


            // Saves run in this order: company data, address, fiscal config, then NFe config. Each
            // uses a business object created for the onboarded install.
            RalsaZo.Business.Configuration.CompanyConfigurationBusiness configurationBusiness = new RalsaZo.Business.Configuration.CompanyConfigurationBusiness(partnerInstallAttributes, logger);
            configurationBusiness.Save(companyConfiguration);


            RalsaZo.Business.Configuration.CompanyAddressBusiness addressBusiness = new RalsaZo.Business.Configuration.CompanyAddressBusiness(partnerInstallAttributes, logger);
            addressBusiness.Save(companyAddress);


            RalsaZo.Business.Configuration.FiscalBusiness fiscalBusiness = new RalsaZo.Business.Configuration.FiscalBusiness(partnerInstallAttributes, logger);
            fiscalBusiness.SaveFiscalConfig(fiscal);
            fiscalBusiness.SaveNfeConfig(fiscalNfe);



            // The token comes back lowercased on both the registration path and the lookup path.
            return install.Token.ToLower();
        }

        /// <summary>
        /// Obtém o Install associado ao Estabelecimento da 3ª parte (Parceiro)
        /// </summary>
        public PartnerInstallData GetInstallDataBySourceExternalCode(int sourceID, string externalCode)
        {
            return this.partnersDataAccess.GetInstallDataBySourceExternalCode(sourceID, externalCode);
        }

        /// <summary>
        /// Obtém o Install associado ao Parceiro
        /// </summary>
        public PartnerInstallData GetInstallDataBySource(int sourceID)
        {
            return this.partnersDataAccess.GetInstallDataBySource(sourceID);
        }

        public void PartnerEventTrackingAdd(PartnersEnum partnerID, int eventTypeID)
        {
            partnersDataAccess.PartnerEventTrackingAdd(partnerID, eventTypeID);
        }

        /// <summary>
        /// Only the install guard runs, and no cache is cleared, because POS-level configs are not
        /// in the cached company list.
        /// </summary>
        public virtual void CompanyPosPartnerConfigSave<T>(CompanyPosPartnerConfigEx<T> companyPosPartnerConfig)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            partnersDataAccess.CompanyPosPartnerConfigSave(companyPosPartnerConfig.PartnerID, companyPosPartnerConfig.PosID, companyPosPartnerConfig.ConfigJson, companyPosPartnerConfig.Active);
        }

        /// <summary>
        /// Never returns null. A missing row gives a blank config holding the requested partner and
        /// POS IDs.
        /// </summary>
        public virtual CompanyPosPartnerConfigEx<T> CompanyPosPartnerConfigGet<T>(PartnersEnum partnerID, int posID)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            if (partnerID == PartnersEnum.Notvalid)
            {
                throw new Exception("Invalid PartnerID (partnerID = 0)");
            }

            CompanyPosPartnerConfig config = partnersDataAccess.CompanyPosPartnerConfigGet(partnerID, posID);

            if (config == null)
                return new CompanyPosPartnerConfigEx<T>() { PartnerID = partnerID, PosID = posID};
            else
                return new CompanyPosPartnerConfigEx<T>(config);
        }

        /// <summary>
        /// Each row from the data layer is wrapped in its own typed view, in the order the rows
        /// come back.
        /// </summary>
        public virtual List<CompanyPosPartnerConfigEx<T>> CompanyPosPartnerConfigList<T>(PartnersEnum partnerID)
        {
            if (this.installAttributes.ClientId == 0)
                throw new Exception("Invalid Operation");

            if (partnerID == PartnersEnum.Notvalid)
            {
                throw new Exception("Invalid PartnerID (partnerID = 0)");
            }

            return partnersDataAccess.CompanyPosPartnerConfigList(partnerID).Select(p => { return new CompanyPosPartnerConfigEx<T>(p); }).ToList();
        }
    }

}
