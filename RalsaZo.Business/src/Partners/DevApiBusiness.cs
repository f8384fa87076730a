/*
 * Manages a company's integration with the DevApi automation service. It loads the shared partner
 * configuration and the company's marketplace credentials, then sets up an integration user, a
 * tenant and one tag for each configured marketplace. It also queues and runs robot jobs. The
 * constructor loads configuration and accounts before it builds the DevApiClient, and SaveAccount
 * and the token refresh methods update and persist the cached account object. Jobs move through
 * SaveInQueue, then ExecuteQueue, which rewrites each pool's remote job with the owning install's
 * credentials and links the pool to the request, then FinishJob, which unlinks a pool and closes
 * the request when its last pool finishes.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Partners.DevApi;
using RalsaZo.Business.Security;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Security;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.ContaAzul;
using RalsaZo.Models.Partners.DevApi.ApiClientModel;
using RalsaZo.Models.Partners.DevApi.BusinessModel;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Tag = RalsaZo.Models.Sync.Tag;
using RalsaZo.Models.Utils;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Each instance is bound to the install it was built with and keeps that install's config,
    /// accounts and application credentials. ExecuteQueue is the exception: it works for whichever
    /// install owns the next pending request.
    /// </summary>
    public class DevApiBusiness
    {

        /// <summary>
        /// Install identity used by every data access object here, by the integration user's email
        /// and by the tenant name.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        
        /// <summary>
        /// Client for the remote DevApi calls, built in the constructor from the devApiConfig
        /// loaded just before it.
        /// </summary>
        private readonly DevApiClient apiClient;
        /// <summary>
        /// Cache filled by GetConfig. It stays null when no partner config is stored.
        /// </summary>
        private DevApiConfig devApiConfig;
        /// <summary>
        /// Cache filled by GetAccounts. SaveAccount, CreateConfigurationInDevApi and
        /// GetMarketplaceEnums read it directly.
        /// </summary>
        private DevApiAccounts devApiAccounts;

        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;
        private readonly DevApiDataAccess devApiDataAccess;        

        /// <summary>
        /// Application-level credentials read from configuration by GetPartnerConfigs. They are
        /// sent with every MercadoLivre job, whatever install the job belongs to.
        /// </summary>
        private string MercadoLivreApplicationClientID;
        private string MercadoLivreApplicationClientSecret;

        /// <summary>
        /// Character pools that GeneratePassword joins according to its flags.
        /// </summary>
        private readonly string LOWER_CASE = "abcdefghijklmnopqursuvwxyz";
        private readonly string UPPER_CAES = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private readonly string NUMBERS = "123456789";
        private readonly string SPECIALS = "!@£$%^&*()#€";

        public DevApiBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            // The collaborators are built first because GetConfig and GetAccounts read through
            // partnersBusiness.
            partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            devApiDataAccess = new DevApiDataAccess(installAttributes, logger);

            // GetConfig must run before the apiClient is created, because the client is given
            // devApiConfig.
            GetConfig();
            GetAccounts();
            GetPartnerConfigs();
            
            apiClient = new DevApiClient(this.logger, devApiConfig);

        }

        /// <summary>
        /// Get Config for integration
        /// </summary>
        /// <returns></returns>
        public DevApiConfig GetConfig()
        {
            // A cached value is returned as is. A null result is not cached, so when no config
            // exists every call queries the store again.
            if (devApiConfig != null)
                return devApiConfig;

            // Reads the shared partner-level config. GetAccounts reads the company-level one.
            var config = partnersBusiness.PartnerConfigGet(PartnersEnum.DevApi);
            if (config != null)
                devApiConfig = JsonHelper.Deserialize<DevApiConfig>(config.ConfigJson);

            return devApiConfig;
        }

        /// <summary>
        /// Get config env
        /// </summary>
        public void GetPartnerConfigs()
        {
            // The second argument is passed as the default value for the key.
            MercadoLivreApplicationClientID = Library.Configuration.GetString("MercadoLivre:ApplicationClientID", "YOUR_MERCADOLIVRE_CLIENT_ID", true);
            MercadoLivreApplicationClientSecret = Library.Configuration.GetString("MercadoLivre:ApplicationClientSecret", "YOUR_MERCADOLIVRE_CLIENT_SECRET", true);
        }

        /// <summary>
        /// Get accounts informations
        /// </summary>
        /// <returns></returns>
        public DevApiAccounts GetAccounts()
        {
            if (devApiAccounts != null)
                return devApiAccounts;

            // Company-level config, which holds this install's marketplace credentials,
            // integration user and tenant.
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.DevApi);
            // Missing or blank JSON yields an empty DevApiAccounts. It is cached as well, so later
            // members can dereference devApiAccounts without a null check.
            if (config == null || string.IsNullOrWhiteSpace(config.ConfigJson))
                return devApiAccounts = new DevApiAccounts();

            devApiAccounts = JsonHelper.Deserialize<DevApiAccounts>(config.ConfigJson);
            return devApiAccounts;
        }

        /// <summary>
        /// Save acount for client
        /// </summary>
        /// <param name="devApiAccounts"></param>
        /// <returns></returns>
        public DevApiAccounts SaveAccount(DevApiAccounts devApiAccounts)
        {
            // Only the six marketplace sections are copied. User and TenantID on the cached
            // instance are kept, so this method cannot replace the integration user or tenant
            // already set up.
            this.devApiAccounts.MagazineLuiza = devApiAccounts.MagazineLuiza;
            this.devApiAccounts.B2W = devApiAccounts.B2W;
            this.devApiAccounts.MercadoLivre = devApiAccounts.MercadoLivre;
            this.devApiAccounts.ViaVarejo = devApiAccounts.ViaVarejo;
            this.devApiAccounts.Bling = devApiAccounts.Bling;
            this.devApiAccounts.ContaAzul = devApiAccounts.ContaAzul;

            // Persists before CreateConfigurationInDevApi runs, so the new credentials stay stored
            // even if setup then throws. Setup reads the updated sections to decide which tags to
            // create.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.DevApi, JsonHelper.Serialize(this.devApiAccounts), null, true);
            CreateConfigurationInDevApi();

            // Returns the argument, not the cached instance. The token refresh methods pass the
            // cached instance itself, so for them both are the same object.
            return devApiAccounts;
        }

        /// <summary>
        /// Create user integration in RalsaZo
        /// If Login and Password are empty
        /// </summary>
        /// <returns></returns>
        public User CreateUserIntegration()
        {
            User user = new User()
            {
                Name = "UserIntegration",
                Email = $"{installAttributes.ClientId}@devapi.com",
                Login = "UserIntegration",
                Password = this.GeneratePassword(true, true, true, false, 16),
                ProfileID = 1,
                IsPosAdministrator = false,
                IsBuyer = false,
                IsActive = true,
                IsPosOperator = false
            };

            // After the save, Login and Password are set back to the values generated here, so the
            // returned user carries the generated password that the caller then stores in the
            // account JSON.
            var user_create = new UserBusiness(installAttributes, logger).Save(user, false);
            user_create.Login = user.Login;
            user_create.Password = user.Password;

            return user_create;

        }

        /// <summary>
        /// Create config in DevApi
        /// </summary>
        public void CreateConfigurationInDevApi()
        {           

            // A new user is created when the user, its login or its password is missing.
            if (devApiAccounts.User == null || devApiAccounts.User.Login == null || devApiAccounts.User.Password == null)
            {
                var user = this.CreateUserIntegration();
                devApiAccounts.User = user;
                // Saved right away, so the created user is kept even if tenant creation below
                // throws.
                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.DevApi, JsonHelper.Serialize(devApiAccounts), null, true);
            }

            // The tenant is created only once; a stored TenantID is reused.
            if (string.IsNullOrEmpty(devApiAccounts.TenantID))
            {
                var tenant = this.CreateTenants();
                devApiAccounts.TenantID = tenant;
                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.DevApi, JsonHelper.Serialize(devApiAccounts), null, true);
            }

            // Tags are made only for marketplaces whose credentials are filled in.
            // CreateTagForMarketplace returns an existing tag, so repeated setup adds none.
            foreach (PartnerMarketplaceEnum partnerMarketplaceEnum in GetMarketplaceEnums())
            {
                this.CreateTagForMarketplace(partnerMarketplaceEnum);
            }

        }

        /// <summary>
        /// Create Tag for marketplace
        /// </summary>
        /// <param name="partnerMarketplaceEnum"></param>
        /// <returns></returns>
        public Tag CreateTagForMarketplace(PartnerMarketplaceEnum partnerMarketplaceEnum)
        {
            // The lookup key is the enum name, e.g. "MercadoLivre". It is also stored as
            // ExternalCode below, so the next call finds this tag.
            var tag = new TagBusiness(installAttributes, logger).GetTagByExternalCode(partnerMarketplaceEnum.ToString());
            if (tag != null)
                return tag;

            var tag_save = new Tag
            {
                Name = GetTagNameByMarketplaceEnum(partnerMarketplaceEnum),
                IsActive = true,
                ExternalCode = partnerMarketplaceEnum.ToString()
            };

            return new TagBusiness(installAttributes, logger).Save(tag_save);

        }

        /// <summary>
        /// Get tag by marketplace enum 
        /// </summary>
        /// <param name="partnerMarketplaceEnum"></param>
        /// <returns></returns>
        private string GetTagNameByMarketplaceEnum(PartnerMarketplaceEnum partnerMarketplaceEnum)
        {
            // Fixed tag names for the six handled marketplaces. Any other enum value gets an empty
            // name.
            if (partnerMarketplaceEnum == PartnerMarketplaceEnum.B2W)
            {
                return $"b2w_ralsazo";
            }
            else if (partnerMarketplaceEnum == PartnerMarketplaceEnum.MagazineLuiza)
            {
                return $"magazineluiza_ralsazo";
            }
            else if (partnerMarketplaceEnum == PartnerMarketplaceEnum.MercadoLivre)
            {
                return $"mercadolivre_ralsazo";
            }
            else if (partnerMarketplaceEnum == PartnerMarketplaceEnum.ViaVarejo)
            {
                return $"viavarejo_ralsazo";
            }
            else if (partnerMarketplaceEnum == PartnerMarketplaceEnum.Bling)
            {
                return $"bling_ralsazo";
            }
            else if (partnerMarketplaceEnum == PartnerMarketplaceEnum.ContaAzul)
            {
                return $"contaazul_ralsazo";
            }

            return "";
        }

        /// <summary>
        /// Get Marketplace enums have config
        /// </summary>
        /// <returns></returns>
        public List<PartnerMarketplaceEnum> GetMarketplaceEnums()
        {
            List<PartnerMarketplaceEnum> partnerMarketplaceEnums = new List<PartnerMarketplaceEnum>();

            // A marketplace counts only when its section exists and each of its required strings
            // is non-empty. Example: Bling with a KeyIntegration, plus MercadoLivre with an
            // AccessToken but no RefreshToken, yields just [Bling].
            if (devApiAccounts.MagazineLuiza != null && !string.IsNullOrEmpty(devApiAccounts.MagazineLuiza.KeyApi))            
                partnerMarketplaceEnums.Add(PartnerMarketplaceEnum.MagazineLuiza);
            
            if (devApiAccounts.MercadoLivre != null && !string.IsNullOrEmpty(devApiAccounts.MercadoLivre.AccessToken) && !string.IsNullOrEmpty(devApiAccounts.MercadoLivre.RefreshToken))            
                partnerMarketplaceEnums.Add(PartnerMarketplaceEnum.MercadoLivre);
            
            if (devApiAccounts.B2W != null && !string.IsNullOrEmpty(devApiAccounts.B2W.Token) && !string.IsNullOrEmpty(devApiAccounts.B2W.User))            
                partnerMarketplaceEnums.Add(PartnerMarketplaceEnum.B2W);
            
            if (devApiAccounts.ViaVarejo != null && !string.IsNullOrEmpty(devApiAccounts.ViaVarejo.ClientID) && !string.IsNullOrEmpty(devApiAccounts.ViaVarejo.ClientSecret))            
                partnerMarketplaceEnums.Add(PartnerMarketplaceEnum.ViaVarejo);
            
            if (devApiAccounts.Bling != null && !string.IsNullOrEmpty(devApiAccounts.Bling.KeyIntegration))            
                partnerMarketplaceEnums.Add(PartnerMarketplaceEnum.Bling);

            if (devApiAccounts.ContaAzul != null && !string.IsNullOrEmpty(devApiAccounts.ContaAzul.AccessToken) && !string.IsNullOrEmpty(devApiAccounts.ContaAzul.RefreshToken))
                partnerMarketplaceEnums.Add(PartnerMarketplaceEnum.ContaAzul);


            return partnerMarketplaceEnums;
        }

        /// <summary>
        /// Create tenants in DevApi
        /// </summary>
        /// <returns></returns>
        public string CreateTenants()
        {

            // Example: ClientId 42 and Domain "shop" give the name "42-shop" and the description
            // "42 shop", with an empty tag list.
            CreateTenantsRequest createTenantsRequest = new CreateTenantsRequest()
            {
                name = $"{installAttributes.ClientId}-{installAttributes.Domain}",
                description = $"{installAttributes.ClientId} {installAttributes.Domain}",
                tags = new List<string>()
            };

            // The caller stores the _id of the created tenant as TenantID.
            return apiClient.CreateTenants(createTenantsRequest)._id;

        }

        /// <summary>
        /// Run Job in robot
        /// </summary>
        /// <param name="jobID"></param>
        public bool RunJob(string jobID)
        {
            return apiClient.RunJobs(jobID);
        }

        /// <summary>
        /// Finish job in robot
        /// </summary>
        /// <param name="JobID"></param>
        public void FinishJob(string JobID)
        {
            // Finds the pool by the job id that the robot reports as finished.
            var poolMarketplace = devApiDataAccess.GetPool(JobID);

            // A pool with no linked request has nothing to finish.
            if (poolMarketplace.InstallID == null && poolMarketplace.CurrentRequestID == null)
                return;

            // The count is taken before this pool's link is cleared below, so 1 means this is the
            // last pool still tied to the request. Example: request 7 spans three pools; only the
            // third FinishJob call sets its FinishDate.
            if ( devApiDataAccess.GetPoolsByCurrentRequestID(poolMarketplace.InstallID.Value, poolMarketplace.CurrentRequestID.Value) == 1)
            {
                var request = this.GetRequest(poolMarketplace.InstallID.Value, poolMarketplace.CurrentRequestID.Value);
                request.FinishDate = DateTime.Now;
                this.SaveRequest(request);
            }

            // Unlinks the pool so a later request can claim it in ExecuteQueue.
            poolMarketplace.CurrentRequestID = null;
            poolMarketplace.InstallID = null;

            devApiDataAccess.UpdateMarketplacePools(poolMarketplace);

        }

        /// <summary>
        /// Get partnerMarketplace
        /// </summary>
        /// <returns></returns>
        public List<PartnerMarketplace> PartnerMarketplaceGet()
        {
            // Uses a new DevApiDataAccess built from the same install attributes, not the field.
            return new DevApiDataAccess(installAttributes, logger).PartnerMarketplaceGet();
        }

        /// <summary>
        /// Insert partner marketplalce
        /// for integration with devapi
        /// </summary>
        /// <param name="partnerMarketplace"></param>
        /// <returns></returns>
        public List<PartnerMarketplace> PartnerMarketplaceInsert(PartnerMarketplace partnerMarketplace)
        {
            return new DevApiDataAccess(installAttributes, logger).PartnerMarketplaceInsert(partnerMarketplace);
        }

        /// <summary>
        /// Save in queue to get Jobs in DevApi for save in pool do DevApi
        /// </summary>
        /// <returns></returns>
        public bool SaveInQueue(PartnerMarketplaceEnum partnerMarketplaceEnum)
        {
            // Allows one pending request per marketplace; a duplicate call returns false without
            // inserting.
            if (this.ExistsRequestForStartJob(partnerMarketplaceEnum))
                return false;

            // An id of 0 makes SaveRequest insert. ExecuteDate and FinishDate stay null until
            // ExecuteQueue and FinishJob set them.
            PartnerMarketplaceJobsRequest partnerMarketplaceJobsRequest = new PartnerMarketplaceJobsRequest()
            {
                PartnerMarketplaceJobsRequestID = 0,
                PartnerMarketplaceID = partnerMarketplaceEnum,
                TenantID = devApiAccounts.TenantID,
                RequestDate = DateTime.Now,
                InstallID = installAttributes.ClientId,
                ExecuteDate = null,
                FinishDate = null,
                Domain = installAttributes.Domain
            };

            // Insert 
            partnerMarketplaceJobsRequest = SaveRequest(partnerMarketplaceJobsRequest);
            // Success means the insert returned a positive id.
            return partnerMarketplaceJobsRequest.PartnerMarketplaceJobsRequestID > 0;
        }

        /// <summary>
        /// Exists jobs in queue
        /// </summary>
        /// <param name="partnerMarketplaceEnum"></param>
        /// <returns></returns>
        public bool ExistsRequestForStartJob(PartnerMarketplaceEnum partnerMarketplaceEnum)
        {
            return devApiDataAccess.ExistsRequestForStartJob(partnerMarketplaceEnum);
        }

        /// <summary>
        /// Save or update request
        /// </summary>
        /// <param name="partnerMarketplaceJobsRequest"></param>
        /// <returns></returns>
        public PartnerMarketplaceJobsRequest SaveRequest(PartnerMarketplaceJobsRequest partnerMarketplaceJobsRequest)
        {
            // An id of 0 marks a new request. Any other id updates the stored row.
            if (partnerMarketplaceJobsRequest.PartnerMarketplaceJobsRequestID == 0)
                partnerMarketplaceJobsRequest = devApiDataAccess.Insert(partnerMarketplaceJobsRequest);
            else
                partnerMarketplaceJobsRequest = devApiDataAccess.Update(partnerMarketplaceJobsRequest);

            return partnerMarketplaceJobsRequest;
        }

        /// <summary>
        /// get request by installID and partnerMarketplaceJobsRequestID
        /// </summary>
        /// <param name="installID"></param>
        /// <param name="partnerMarketplaceJobsRequestID"></param>
        /// <returns></returns>
        public PartnerMarketplaceJobsRequest GetRequest(long installID, int partnerMarketplaceJobsRequestID)
        {
            // A request is looked up by both the install id and its own id.
            return devApiDataAccess.Get(installID, partnerMarketplaceJobsRequestID);
        }

        /// <summary>
        /// Update marketplace Pools
        /// </summary>
        /// <param name="partnerMarketplacePools"></param>
        public void UpdateMarketplacePools(PartnerMarketplacePools partnerMarketplacePools)
        {
            devApiDataAccess.UpdateMarketplacePools(partnerMarketplacePools);
        }

        /// <summary>
        /// Method to update Jobs in DevApi
        /// </summary>
        /// <param name="partnerMarketplacePools"></param>
        /// <param name="installAttributes"></param>
        /// <param name="devApiAccounts"></param>
        public void UpdateJobs(PartnerMarketplacePools partnerMarketplacePools, InstallAttributes installAttributes, DevApiAccounts devApiAccounts)
        {
            // Fetches the remote job, rebuilds it with the given install's file and credentials,
            // and writes it back. The parameters hide the same-named fields, so the caller's
            // install and accounts are used.
            try
            {
                // Get job from DevApi
                ContentJobs contentJobs = apiClient.GetJobs(partnerMarketplacePools.ExternalJobID);

                // Parse to Request object to request
                JobsRequest jobsRequest = ParseContentJobsForRequest(contentJobs, installAttributes, devApiAccounts, partnerMarketplacePools);

                // Update in DevApi
                apiClient.UpdateJobs(partnerMarketplacePools.ExternalJobID, jobsRequest);

            }
            catch (Exception ex)
            {
                // Logs only the message and throws a new plain Exception carrying it, so callers
                // do not get the original exception type or stack trace.
                logger.WriteError(null, "DevApi: UpdateJobs", JsonHelper.Serialize(ex.Message), MethodBase.GetCurrentMethod(), null);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Parse ContentJobs for JobsRequest
        /// </summary>
        /// <param name="externalJobs"></param>
        /// <param name="installAttributes"></param>
        /// <param name="devApiAccounts"></param>
        /// <param name="partnerMarketplacePools"></param>
        /// <returns></returns>
        public JobsRequest ParseContentJobsForRequest(ContentJobs externalJobs, InstallAttributes installAttributes, DevApiAccounts devApiAccounts, PartnerMarketplacePools partnerMarketplacePools)
        {
            // File id and deploy path come from the automation route whose name matches the pool's
            // AutomationName.
            FileConfig fileConfig = GetFileIDByMarketplace(partnerMarketplacePools.PartnerMarketplaceID, partnerMarketplacePools.AutomationName);

            // Name, automation, status and notification flag are copied from the existing remote
            // job, and the tenant from the given accounts. The three schedule fields are the same
            // fixed strings for every job.
            JobsRequest jobsRequest = new JobsRequest()
            {
                allow_notification = externalJobs.allow_notification,
                automation_id = externalJobs.automation_id,
                tenant_id = devApiAccounts.TenantID,
                name = externalJobs.name,
                file_id = fileConfig.FileID,
                deploy_path = fileConfig.Path,
                time_type = "DAYS",
                time_value = "12",
                time_hour = "00:00",
                status = externalJobs.status
            };

            // Adds the marketplace's own parameters. Each case needs User and that marketplace's
            // section to be non-null. An unlisted enum value gets no extra parameters.
            switch (partnerMarketplacePools.PartnerMarketplaceID)
            {
                case PartnerMarketplaceEnum.B2W:
                    // Every case passes the domain, the stored login passed through
                    // RC4Helper.Decrypt keyed by ClientId, the stored password and "1", followed
                    // by the marketplace's credentials.
                    jobsRequest.SetParamsB2W(installAttributes.Domain, RC4Helper.Decrypt(installAttributes.ClientId, devApiAccounts.User.Login), devApiAccounts.User.Password, "1", devApiAccounts.B2W.User, devApiAccounts.B2W.Token);
                    break;
                case PartnerMarketplaceEnum.MercadoLivre:
                    // MercadoLivre combines this instance's application credentials with the
                    // account's access token.
                    jobsRequest.SetParamsMercadoLivre(installAttributes.Domain, RC4Helper.Decrypt(installAttributes.ClientId, devApiAccounts.User.Login), devApiAccounts.User.Password, "1", MercadoLivreApplicationClientID, MercadoLivreApplicationClientSecret, devApiAccounts.MercadoLivre.AccessToken);
                    break;
                case PartnerMarketplaceEnum.MagazineLuiza:
                    // MagazineLuiza gets a token built from UserApi and KeyApi by
                    // GenerateTokenMagalu.
                    jobsRequest.SetParamsMagazineLuiza(installAttributes.Domain, RC4Helper.Decrypt(installAttributes.ClientId, devApiAccounts.User.Login), devApiAccounts.User.Password, "1", this.GenerateTokenMagalu(devApiAccounts.MagazineLuiza.UserApi, devApiAccounts.MagazineLuiza.KeyApi));
                    break;
                case PartnerMarketplaceEnum.ViaVarejo:
                    jobsRequest.SetParamsViaVarejo(installAttributes.Domain, RC4Helper.Decrypt(installAttributes.ClientId, devApiAccounts.User.Login), devApiAccounts.User.Password, "1", devApiAccounts.ViaVarejo.ClientID, devApiAccounts.ViaVarejo.ClientSecret);
                    break;
                case PartnerMarketplaceEnum.Bling:
                    jobsRequest.SetParamsBling(installAttributes.Domain, RC4Helper.Decrypt(installAttributes.ClientId, devApiAccounts.User.Login), devApiAccounts.User.Password, "1", devApiAccounts.Bling.KeyIntegration);
                    break;
                case PartnerMarketplaceEnum.ContaAzul:
                    // ContaAzul sends only the refresh token.
                    jobsRequest.SetParamsContaAzul(installAttributes.Domain, RC4Helper.Decrypt(installAttributes.ClientId, devApiAccounts.User.Login), devApiAccounts.User.Password, "1", devApiAccounts.ContaAzul.RefreshToken);
                    break;
            }

            return jobsRequest;

        }

        /// <summary>
        /// Get FileID by automationName for each partner marketplace
        /// </summary>
        /// <param name="partnerMarketplaceEnum"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public FileConfig GetFileIDByMarketplace(PartnerMarketplaceEnum partnerMarketplaceEnum, string fileName)
        {           
            // The enum's description is used as the project id, and only the routes of
            // groups[0][0] are searched. If no route name matches, route is null and reading
            // route.id throws; UpdateJobs then logs and rethrows.
            var route = apiClient.GetAutomationByProjectID(partnerMarketplaceEnum.GetEnumDescription()).groups[0][0].routes.FirstOrDefault( x => x.name == fileName);
            return new FileConfig
            {
                FileID = route.id,
                Path = route.path
            };
        }

        /// <summary>
        /// Execute Queue Request get new Jobs
        /// </summary>
        /// <returns></returns>
        public bool ExecuteQueue()
        {
            // Handles at most one pending request per call. Returns true only when pools were
            // processed.
            try
            {
                // -- Get on request for execute
                var requestForExecute = devApiDataAccess.GetRequestForExecute();
                // False when nothing is waiting.
                if (requestForExecute == null)
                   return false;

                // -- Create installAttributes for get accounterminal
                InstallAttributes installAttributes = InstallAttributes.CreateFake(requestForExecute.InstallID, requestForExecute.Domain);

                // -- Get config
                var devApiConfigCompanyPartner = (new PartnersDataAccess(installAttributes, logger)).CompanyPartnerConfigGet(PartnersEnum.DevApi);
                // Credentials of the install that queued the request, passed down to UpdateJobs
                // instead of the cached field.
                DevApiAccounts devApiAccountsExternal = JsonHelper.Deserialize<DevApiAccounts>(devApiConfigCompanyPartner.ConfigJson);

                // -- Get pools for marketplace
                List<PartnerMarketplacePools> partnerMarketplacePoolsList = devApiDataAccess.GetPools(requestForExecute.PartnerMarketplaceID);
                
                // -- If not found job, return false
                if (partnerMarketplacePoolsList == null || partnerMarketplacePoolsList.Count == 0)
                    return false;

                // Marks the request as started before any pool is touched. If a pool then throws,
                // the request keeps its ExecuteDate and the pools already handled keep their
                // links.
                requestForExecute.ExecuteDate = DateTime.Now;
                this.SaveRequest(requestForExecute);

                // -- Process in each pool
                foreach (var pool in partnerMarketplacePoolsList)
                {
                    this.UpdateJobs(pool, installAttributes, devApiAccountsExternal);
                    // Links the pool to the request and install. FinishJob later counts these
                    // links to decide when the request is done.
                    pool.CurrentRequestID = requestForExecute.PartnerMarketplaceJobsRequestID;
                    pool.InstallID = requestForExecute.InstallID;
                    this.UpdateMarketplacePools(pool);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.WriteError(null, "DevApi: ExecuteQueue", JsonHelper.Serialize(ex.Message), MethodBase.GetCurrentMethod(), null);
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Refresh tokens Mercado Livre
        /// </summary>
        public void MercadoLivreRefreshTokens()
        {

            // Nothing is refreshed when there is no MercadoLivre section or it is inactive.
            if (devApiAccounts == null || devApiAccounts.MercadoLivre == null || !devApiAccounts.MercadoLivre.IsActive)
                return;

            var businessMercadoLivre = new MercadoLivreBusiness(installAttributes, logger);

            RalsaZo.Models.Partners.MercadoLivre.OAuthTokenResponse oAuthTokenResponse = businessMercadoLivre.RefreshTokens(devApiAccounts.MercadoLivre.RefreshToken);
            // Both new tokens are stored. SaveAccount then persists them and reruns setup through
            // CreateConfigurationInDevApi.
            devApiAccounts.MercadoLivre.RefreshToken = oAuthTokenResponse.refresh_token;
            devApiAccounts.MercadoLivre.AccessToken = oAuthTokenResponse.access_token;
            devApiAccounts = SaveAccount(devApiAccounts);

        }

        /// <summary>
        /// Get Mercado Livre Configuration
        /// </summary>
        /// <returns></returns>
        public MercadoLivreConfiguration MercadoLivreGetConfiguration()
        {
            // Returns null unless a MercadoLivre section exists and is active.
            if (devApiAccounts == null || devApiAccounts.MercadoLivre == null || !devApiAccounts.MercadoLivre.IsActive)
                return null;

            return devApiAccounts.MercadoLivre;
        }

        /// <summary>
        /// Refresh tokens Conta Azul
        /// </summary>
        public void ContaAzulRefreshTokens()
        {

            // Nothing is refreshed when there is no ContaAzul section or it is inactive.
            if (devApiAccounts == null || devApiAccounts.ContaAzul == null || !devApiAccounts.ContaAzul.IsActive)
                return;

            var businessContaAzul = new ContaAzulBusiness(installAttributes, logger);

            RalsaZo.Models.Partners.ContaAzul.OAuthTokenResponse oAuthTokenResponse = businessContaAzul.RefreshTokens(devApiAccounts.ContaAzul.RefreshToken);
            // Both new tokens are stored. SaveAccount then persists them and reruns setup.
            devApiAccounts.ContaAzul.RefreshToken = oAuthTokenResponse.refresh_token;
            devApiAccounts.ContaAzul.AccessToken = oAuthTokenResponse.access_token;
            devApiAccounts = SaveAccount(devApiAccounts);

        }

        /// <summary>
        /// Get ConaAzul Configuration
        /// </summary>
        /// <returns></returns>
        public ContaAzulConfiguration ContaAzulGetConfiguration()
        {
            // Returns null unless a ContaAzul section exists and is active.
            if (devApiAccounts == null || devApiAccounts.ContaAzul == null || !devApiAccounts.ContaAzul.IsActive)
                return null;

            return devApiAccounts.ContaAzul;
        }

        /// <summary>
        /// Generate token for Magalu
        /// </summary>
        /// <param name="userApi"></param>
        /// <param name="keyApi"></param>
        /// <returns></returns>
        public string GenerateTokenMagalu(string userApi, string keyApi)
        {
            // Joins the user and key as "user:key", takes its ASCII bytes and returns them as
            // Base64. Example: "u" and "k" give "u:k", which encodes to "dTpr".
            var plainTextBytes = System.Text.Encoding.ASCII.GetBytes($"{userApi}:{keyApi}");
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Fills passwordSize characters from the pools chosen by the flags, drawing each one with
        /// a cryptographic random number generator.
        /// </summary>
        public string GeneratePassword(bool useLowercase, bool useUppercase, bool useNumbers, bool useSpecial, int passwordSize)
        {

            char[] _password = new char[passwordSize];

            // If every flag is false the set stays empty, and for a non-zero size the modulo below
            // divides by zero and throws.
            string charSet = "";  // Initialise to blank
            int counter;

            // Build up the character set to choose from
            if (useLowercase) charSet += LOWER_CASE;
            if (useUppercase) charSet += UPPER_CAES;
            if (useNumbers) charSet += NUMBERS;
            if (useSpecial) charSet += SPECIALS;

            using (var _random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (counter = 0; counter < passwordSize; counter++)
                {
                    _random.GetBytes(buffer);
                    // Four random bytes are read as an unsigned integer and reduced modulo the set
                    // length. Example: with lowercase, uppercase and digits the length is 61, so
                    // the value 130 gives index 8, which is 'i'.
                    _password[counter] = charSet[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)charSet.Length)];
                }
            }

            // A null separator joins the characters with nothing between them.
            return string.Join<char>(null, _password);
        }
    }
}
