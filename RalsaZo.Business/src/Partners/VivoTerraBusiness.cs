/*
 * Runs the onboarding, single sign-on and lifecycle webhooks for the partner: it registers a
 * company installation and its first user, resolves an encrypted sign-on token to a user and
 * installation, and suspends, cancels or resumes users and whole installations. Most flows first
 * find the target installation (by credential, external code or domain) and then call
 * UpdateInstallAttributes, which replaces the installAttributes field. Business objects built
 * after that switch act on the new installation, so the order of lookups and constructions
 * matters. Each flow that completes records a partner transaction through SavePartnerTransaction,
 * and cancellations end by queueing a database deletion through RequestDelete.
 */
using RalsaZo.Business.Security;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.VivoTerra;
using RalsaZo.Models.Person;
using RalsaZo.Models.Register;
using RalsaZo.Models.Security;
using RalsaZo.Utils;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Configuration = RalsaZo.Business.Configuration;

namespace RalsaZo.Business.Partners
{
    using VivoSingleSignOnRequest = RalsaZo.Models.Partners.Vivo.VivoSingleSignOnRequest;
    using User = RalsaZo.Models.Person.User;
    /// <summary>
    /// The class holds per-request state, because installAttributes is replaced during a call, so
    /// one instance should serve a single request flow at a time.
    /// </summary>
    public class VivoTerraBusiness
    {
        /// <summary>
        /// Built once in the constructor with the initial attributes, so partner config reads and
        /// writes always target the installation the instance was created for, even after
        /// installAttributes is replaced.
        /// </summary>
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Like partnersBusiness, this keeps the attributes passed to the constructor and never
        /// sees later switches.
        /// </summary>
        private readonly VivoDataAccess vivoDataAccess;
        /// <summary>
        /// Not readonly: UpdateInstallAttributes assigns a new object here, and every business
        /// object created afterwards in the same flow receives that new installation.
        /// </summary>
        private RalsaZo.Models.Common.InstallAttributes installAttributes;
        /// <summary>
        /// Shared with every helper; UpdateInstallAttributes also writes RequestInfo.InstallID on
        /// it, so log entries after a switch carry the new installation ID.
        /// </summary>
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public VivoTerraBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            vivoDataAccess = new RalsaZo.DataAccess.Partners.VivoDataAccess(installAttributes, logger);
        }

        /// <summary>
        /// Never returns null: a missing config, an empty ConfigJson or a JSON that deserializes to
        /// null all yield a new default VivoAccount.
        /// </summary>
        public VivoAccount GetAccount()
        {
            VivoAccount vivoAccount = null;
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.VivoTerra);
            if (!string.IsNullOrEmpty(config?.ConfigJson))
            {
                vivoAccount = RalsaZo.Utils.JsonHelper.Deserialize<VivoAccount>(config.ConfigJson);
            }

            return vivoAccount ?? new VivoAccount();
        }

        public bool VivoConfigClientAccountSave(VivoAccount account)
        {
            // Stamps the acceptance time on the caller's object before serializing, so the stored
            // JSON and the caller's instance carry the same local time.
            account.DateAccept = DateTime.Now;
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.VivoTerra, JsonHelper.Serialize(account), null, true);
            // Returns true whenever CompanyPartnerConfigSave returns without throwing; any
            // exception from the save propagates to the caller.
            return true;
        }

        public ClientInfo GetClientInfo()
        {
            var vivoAccount = GetAccount();
            // Since GetAccount never returns null, the guard effectively rejects accounts whose
            // Accept flag is false, including the default account returned when no config exists.
            if (vivoAccount == null || !vivoAccount.Accept)
            {
                throw new System.InvalidOperationException("Cliente não encontrado");
            }

            return vivoDataAccess.GetClientInfo(vivoAccount.UserID);
        }

        /// <summary>
        /// Validates the CNPJ, creates or reuses the installation, which switches installAttributes
        /// to it, then creates the user inside that installation and records the transaction. If
        /// user creation fails, the installation already created or reused is kept and only the
        /// user error is returned.
        /// </summary>
        public ServiceResult RegisterNewInstallation(VivoNewInstallationRequest request)
        {
            // Only null is caught here; an empty or malformed string goes on to the IsCnpj check
            // on its OnlyNumbers form.
            if (request.Company.CNPJ == null)
            {
                return ServiceResult.BuildFail("Problemas ao iniciar o processo de onboarding -- CNPJ não preenchido");
            }
            else if (!Library.Validation.IsCnpj(RalsaZo.Utils.Application.OnlyNumbers(request.Company.CNPJ)))
            {
                return ServiceResult.BuildFail("Problemas ao iniciar o processo de onboarding -- CNPJ inválido");
            }

            var responsibleName = request.User.FirstName + " " + request.User.LastName;
            var resultInstall = CreateNewVivoInstallation(request.Company, request.StoreAcronym, responsibleName);
            if (!resultInstall.Success)
            {
                return resultInstall;
            }
            // CreateNewVivoInstallation can report success while the final InstallBusiness.Get
            // returns null; that case throws instead of returning a failure result.
            if (resultInstall.Result == null)
            {
                throw new Exception("Problemas ao iniciar o processo de onboarding -- Install is null");
            }

            // The user's email is passed as the credential value, so for onboarding the credential
            // and the email are always the same string.
            var resultCreateUser = CreateNewUser(request.User, request.User.Email, resultInstall.Result);

            if (!resultCreateUser.Success)
            {
                logger.WriteError(null, "RegisterNewInstallation failed 2", 
                    "CreateNewUser returned message: " + resultCreateUser.ErrorMessage,
                    MethodBase.GetCurrentMethod());

                return resultCreateUser;
            }

            // The ID combines the CNPJ exactly as received (punctuation included) with
            // DateTime.Now in its default culture format, so two calls within the same second
            // produce the same ID.
            string transactionId = String.Format("VIVO-{0}-{1}", request.Company.CNPJ, DateTime.Now);
            SavePartnerTransaction(transactionId, transactionId, JsonHelper.Serialize(resultInstall.Result), "Vivo - Register new installation", RalsaZo.Models.Partners.PartnerTransactionType.Vivo_Create_Installation);

            return resultCreateUser;
        }

        /// <summary>
        /// Decrypts the token with the configured key, reads the email from it and resolves the
        /// credential, installation and user, rejecting missing, cancelled or suspended ones. Only
        /// the user, installation and source IDs are returned; no URL text is produced here.
        /// </summary>
        public ServiceResult<VivoSingleSignOn> BuildVivoSingleSignOnURL(string token, RalsaZo.Common.Models.InstallSources source)
        {
            var passworkKey = Library.Configuration.GetString("Vivo:WebHook:AESPassword");
            // Only a missing setting is rejected; an empty key string still goes on to decryption.
            if (passworkKey == null)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail("Vivo:WebHook:AESPassword not found at web.config");
            }

            var ssoRequest = JsonHelper.Deserialize<VivoSingleSignOnRequest>(DecryptAESToken(token, passworkKey));
            if (ssoRequest == null)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail("SigleSignOnRequest is invalid (DecryptAESToken error?)");
            }

            var email = ssoRequest.email;
            var credentialInformationBusiness = new CredentialInformationBusiness(installAttributes, logger);
            // The decrypted email is used both as the credential value and as the email, matching
            // how CreateNewUser stores credentials.
            var credentialInfo = credentialInformationBusiness.GetByCredential(email, CredentialTypesEnum.VivoClientEmail, email, source);

            if (credentialInfo == null)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail("Credential not found.");
            }

            var installationBusiness = new InstallBusiness(installAttributes, logger);
            var install = installationBusiness.Get(credentialInfo.InstallID);
            if (install == null)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail($"Installation not found InstallId: {credentialInfo.InstallID}.");
            }
            if (install.DeletedDate.HasValue)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail("Intallation has been canceled.");
            }

            // The switch happens before UserBusiness is created below, so the user lookup runs
            // against the installation that owns the credential.
            UpdateInstallAttributes(install.InstallID, install.Token);

            var userBusiness = new UserBusiness(installAttributes, logger);
            var user = userBusiness.Get(credentialInfo.UserID);
            if (user == null)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail("Credential with no user.");
            }
            if (!user.IsActive)
            {
                return ServiceResult<VivoSingleSignOn>.BuildFail("User is suspended.");
            }

            // Unlike the other transaction IDs, this one starts with the source enum name rather
            // than a fixed prefix.
            string transactionId = String.Format("{0}-{1}-{2}", source, email, DateTime.Now);
            SavePartnerTransaction(transactionId, transactionId, JsonHelper.Serialize(ssoRequest), "Vivo/Terra - Single Sign On " , RalsaZo.Models.Partners.PartnerTransactionType.Vivo_Single_Sign_on);

            return ServiceResult<VivoSingleSignOn>.BuildSuccess(new VivoSingleSignOn
            {
                UserID = credentialInfo.UserID,
                InstallID = install.InstallID,
                SourceID = (int)source
            });
        }

        public ServiceResult HandleUserEvent(string eventType, VivoTerraUser vivoUser, VivoTerraCompany vivoCompany, string ipAddress, string userAgent)
        {
            var credentialInformationBusiness = new CredentialInformationBusiness(installAttributes, logger);
            // Event names are matched exactly and case-sensitively; any other value, including
            // null, fails with "Invalid Event Type".
            switch (eventType)
            {
                case "suspend":
                    return SuspendInstallationUser(vivoUser.Email, vivoUser.UserCredential, vivoUser.Source);
                case "cancel":
                    return CancelInstallationUser(vivoUser, ipAddress, userAgent);
                case "resume":
                    // Resume looks the installation up by external code rather than through the
                    // credential, so it can reactivate users whose credential was removed.
                    return AssociateUniqueCredential(vivoUser.UserCredential, vivoUser.Email, vivoCompany.InstallationExternalCode);
                default:
                    return ServiceResult.BuildFail("Invalid Event Type");
            }
        }

        /// <summary>
        /// Marks the credential's user inactive and records the event; the credential itself is
        /// left in place so a later resume can find it.
        /// </summary>
        public RalsaZo.Models.Common.ServiceResult SuspendInstallationUser(string userEmail, string userCredential, RalsaZo.Common.Models.InstallSources source)
        {
            var resultCredential = this.CheckUserCredential(userEmail, userCredential, source);
            if (!resultCredential.Success)
            {
                return resultCredential;
            }

            var userBusiness = new UserBusiness(installAttributes, logger);
            var user = userBusiness.Get(resultCredential.Result.UserID);
            // A credential whose user no longer exists is treated as already suspended and
            // reported as success, with no transaction recorded.
            if (user == null)
            {
                return RalsaZo.Models.Common.ServiceResult.BuildSuccess();
            }

            user.IsActive = false;
            userBusiness.Save(user, false);

            string transactionId = String.Format("VIVO-{0}-{1}", userEmail, DateTime.Now);
            // The payload JSON is assembled by string concatenation from the raw email and
            // credential values.
            SavePartnerTransaction(transactionId, transactionId, @"{""userEmail"":""" + userEmail + @""",""userCredential"":""" + userCredential + @"""}", "Vivo - User suspension event ", RalsaZo.Models.Partners.PartnerTransactionType.Vivo_User_Event);

            return RalsaZo.Models.Common.ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// CheckUserCredential switches installAttributes to the credential's installation, so the
        /// credential removal and the deletion request both target that installation.
        /// </summary>
        public RalsaZo.Models.Common.ServiceResult CancelInstallationUser(VivoTerraUser vivoUser, string ipAddress, string userAgent)
        {

            var resultCredential = this.CheckUserCredential(vivoUser.Email, vivoUser.UserCredential, vivoUser.Source);
            if (!resultCredential.Success)
            {
                return resultCredential;
            }

            var credentialInfoBusiness = new CredentialInformationBusiness(installAttributes, logger);
            // Removal is keyed by user ID and credential type; the stored CredentialTypeID is cast
            // back to the enum.
            credentialInfoBusiness.Remove(resultCredential.Result.UserID, (CredentialTypesEnum)resultCredential.Result.CredentialTypeID);

            string transactionId = String.Format("VIVO-{0}-{1}", vivoUser.Email, DateTime.Now);
            SavePartnerTransaction(transactionId, transactionId, JsonHelper.Serialize(vivoUser), "Vivo - User Cancellation event ", RalsaZo.Models.Partners.PartnerTransactionType.Vivo_User_Event);

            // Runs after the credential is removed and the transaction is recorded; if
            // RequestDelete throws, that exception escapes this method and the earlier steps are
            // not undone.
            this.RequestDelete(ipAddress, userAgent);

            return RalsaZo.Models.Common.ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Switches to the installation with the given external code, then cancels each of its
        /// users one at a time and records one transaction for the installation.
        /// </summary>
        public RalsaZo.Models.Common.ServiceResult CancelInstallation(VivoTerraCompany vivoCompany, string ipAddress, string userAgent)
        {
            if (!UpdateInstallAttributesByInstallationExternalCode(vivoCompany.InstallationExternalCode))
            {
                return ServiceResult.BuildFail("Invalid Installation External Code: " + vivoCompany.InstallationExternalCode);
            }

            //Remove all users from installation
            var userBusiness = new UserBusiness(installAttributes, logger);
            // ListUnchanged runs once, under the attributes set by the external-code switch, so
            // the loop iterates over that installation's users even though each
            // CancelInstallationUser switches attributes again.
            userBusiness.ListUnchanged().ForEach(
                user =>
                {
                    var res = CancelInstallationUser(new VivoTerraUser(user.UserID, user.Name, user.Name, user.Email, null, null, null, vivoCompany.Source), ipAddress, userAgent);
                    // A failed user is only logged and the loop continues; exceptions thrown
                    // inside CancelInstallationUser, such as those from RequestDelete, are not
                    // caught here and stop the loop.
                    if (!res.Success)
                    {
                        logger.WriteError(null, "CancelInstallation failed.",
                            $"Failed for user Id: [{user.UserID}] {user.Name} Installation {installAttributes.ClientId} Erro: {res.ErrorMessage}",
                            MethodBase.GetCurrentMethod());
                    }
                }
            );

            // When CNPJ is null the external code is used in the ID instead.
            string transactionId = String.Format("VIVO-{0}-{1}", vivoCompany.CNPJ??vivoCompany.InstallationExternalCode, DateTime.Now);
            SavePartnerTransaction(transactionId, transactionId, JsonHelper.Serialize(vivoCompany), "Vivo - Install Cancellation event ", RalsaZo.Models.Partners.PartnerTransactionType.Vivo_Cancel_Installation);
            return RalsaZo.Models.Common.ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Serializes the request and encrypts it with the same settings DecryptAESToken expects,
        /// so the result can be fed back into BuildVivoSingleSignOnURL.
        /// </summary>
        public string EncryptUser(VivoSingleSignOnRequest singleSignOnUser)
        {
            var passworkKey = RalsaZo.Library.Configuration.GetString("Vivo:WebHook:AESPassword");
            if (passworkKey == null)
            {
                // When the key setting is missing, this message text is returned in place of a
                // token, so callers receive a string in both cases.
                return "Vivo:WebHook:AESPassword not found at web.config";
            }

            var json = JsonHelper.Serialize(singleSignOnUser);
            return EncryotAESToken(json, passworkKey);
        }

        #region Private methods
        /// <summary>
        /// Looks up an existing installation by domain and by external code. A domain match is
        /// reused only when its stored external code equals the received one; otherwise a new
        /// installation is created. A match by external code alone does not stop creation, because
        /// that lookup is only compared when a domain match exists.
        /// </summary>
        private ServiceResult<RalsaZo.Models.RalsaZoMain.Install> CreateNewVivoInstallation(VivoTerraCompany vivoTerraCompany, string storeAcronym, string responsibleName)
        {
            CreateRequest registerInstall=null;
            //Create new install if it isnot already created.
            string sourceName = "vivo";
            // A SourceId of 46 gives the "terra" prefix; every other source gives "vivo".
            if (installAttributes.SourceId == 46)
            {
                sourceName = "terra";
            }
            // A CNPJ whose digits are 12345678000100 gives the domain vivo12345678000100 when the
            // prefix is "vivo".
            string newDomain = string.Format("{0}{1}", sourceName, RalsaZo.Utils.Application.OnlyNumbers(vivoTerraCompany.CNPJ));

            var installationBusiness = new InstallBusiness(installAttributes, logger);
            
            var installIdByExternalCode = installationBusiness.GetInstallIDByExternalCode(vivoTerraCompany.InstallationExternalCode, installAttributes.SourceId, true);
            var installIdByDomain = installationBusiness.GetInstallIDByDomain(newDomain, false);

            if (installIdByDomain != null)
            {
                // Both lookups found installations but they are different ones, so neither can be
                // reused safely.
                if (installIdByExternalCode != null && installIdByDomain != installIdByExternalCode)
                {
                    return ServiceResult<RalsaZo.Models.RalsaZoMain.Install>.BuildFail("Invalid Installation: Domain [" + newDomain + "] and ExternalCode [" + vivoTerraCompany.InstallationExternalCode + "] reference different Installations.");
                }

                var installToUpdate = new InstallBusiness(installAttributes, logger).Get((int)installIdByDomain);
                // Covers the case where the external-code lookup found nothing but the domain
                // belongs to an installation registered with another external code.
                if (installToUpdate.ExternalCode != vivoTerraCompany.InstallationExternalCode)
                {
                    return ServiceResult<RalsaZo.Models.RalsaZoMain.Install>.BuildFail("Invalid Installation: Domain [" + newDomain +"] has a diffent ExternalCode [" + installToUpdate.ExternalCode + "] vs received externalCode [" + vivoTerraCompany.InstallationExternalCode + "] ");                    
                }
                
                // Only the ID, token and domain are copied, which is all that the final switch and
                // Get need.
                registerInstall = new CreateRequest();
                registerInstall.InstallID = installToUpdate.InstallID;
                registerInstall.Token = installToUpdate.Token;
                registerInstall.Domain = installToUpdate.Domain;
                
            }

            if (installIdByDomain == null)
            {
                var configurationBusiness = new Configuration.RegisterBusiness(installAttributes, logger);

                var environment = Application.GetEnvironment(null);
                string adminPassword = environment != RalsaZo.Models.Common.ApplicationEnvironmentEnum.Production ? "nu123456" : null;
                                

                var result = configurationBusiness.CreateNewInstallation(
                    vivoTerraCompany.CompanyName, vivoTerraCompany.CNPJ, storeAcronym, vivoTerraCompany.Email,
                    vivoTerraCompany.Phone, vivoTerraCompany.InstallationExternalCode,
                    responsibleName, (RalsaZo.Common.Models.InstallSources)installAttributes.SourceId
                    , newDomain
                    , adminPassword);

                if (!result.Success)
                {
                    // The failed result is wrapped as-is so its error message reaches
                    // RegisterNewInstallation unchanged.
                    return ServiceResult<RalsaZo.Models.RalsaZoMain.Install>.BuildFail(result);
                }
                registerInstall = result.Result;
            }

            if (registerInstall == null)
            {
                return ServiceResult<RalsaZo.Models.RalsaZoMain.Install>.BuildFail("Problemas no processo de onboarding -- RegisterInstall is null");
            }

            // After this switch, the rest of the onboarding flow (user creation and transaction
            // recording) runs against this installation.
            UpdateInstallAttributes(registerInstall.InstallID, registerInstall.Token);
            // installationBusiness was built before the switch; the reload by ID returns the
            // stored state after any creation.
            return ServiceResult<RalsaZo.Models.RalsaZoMain.Install>.BuildSuccess(installationBusiness.Get(registerInstall.InstallID));
        }

        /// <summary>
        /// Reuses an existing credential only when it belongs to this installation. Otherwise it
        /// finds a user by exact email match, or creates one, and attaches the credential.
        /// </summary>
        private ServiceResult CreateNewUser(VivoTerraUser vivoUser, string userCredential, RalsaZo.Models.RalsaZoMain.Install install)
        {
            var credentialBusiness = new CredentialInformationBusiness(installAttributes, logger);
            var credential = credentialBusiness.GetByCredential(userCredential, CredentialTypesEnum.VivoClientEmail, vivoUser.Email, (InstallSources)installAttributes.SourceId);
            if (credential == null)
            {
                //Create User and its credentials
                var userBusiness = new UserBusiness(installAttributes, logger);
                // The email comparison uses ==, so it is case-sensitive; an email differing only
                // in case creates a second user.
                var user = userBusiness.ListUnchanged().FirstOrDefault(u => u.Email == vivoUser.Email);
                if (user == null)
                {
                    // A new user gets profile 1 and every role flag set, since the first user of
                    // an installation administers it.
                    user = new User
                    {
                        ProfileID = 1,
                        Login = vivoUser.Email,
                        Password = Application.GetEnvironment(null) != RalsaZo.Models.Common.ApplicationEnvironmentEnum.Production ? "12345" : Application.GeneratePassword(),
                        ImageUrl = null,
                        IsActive = true,
                        Name = vivoUser.FirstName + " " + vivoUser.LastName,
                        Email = vivoUser.Email,
                        Phone = vivoUser.Phone,
                        IsPosAdministrator = true,
                        IsPosOperator = true,
                        IsSeller = true,
                        IsBuyer = true,
                        WaiterNumber = null,
                        ComissionPercentage = null,
                    };
                    // The saved instance returned by Save is kept, because its UserID is needed
                    // for the credential association.
                    user = userBusiness.Save(user, false);
                }
                credential = credentialBusiness.AssociateUniqueCredential(CredentialTypesEnum.VivoClientEmail, user.UserID, userCredential, user.Name, vivoUser.Email);
            }
            else
            {
                // An existing credential for the same installation is accepted as-is, which makes
                // repeated onboarding calls succeed without changes.
                if (credential.InstallID != install.InstallID)
                {
                    return RalsaZo.Models.Common.ServiceResult.BuildFail("User Credential already used by another installation.");
                }
            }
            return RalsaZo.Models.Common.ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Switches to the installation with the given external code, finds or re-creates the
        /// user's credential, and reactivates the user if suspended.
        /// </summary>
        private ServiceResult<CredentialInformation> AssociateUniqueCredential(string userCredential, string userEmail, string installationExternalCode)
        {
            if (!UpdateInstallAttributesByInstallationExternalCode(installationExternalCode))
            {
                return ServiceResult<CredentialInformation>.BuildFail("Invalid Installation External Code: " + installationExternalCode);
            }

            //Check User
            User user = null;
            var userBusiness = new UserBusiness(installAttributes, logger);

            //Check User Credential
            var credentialInformationBusiness = new CredentialInformationBusiness(installAttributes, logger);
            // The lookup always uses the TerraBrasil source, whatever source the event carried.
            var credentialInfo = credentialInformationBusiness.GetByCredential(userCredential, CredentialTypesEnum.VivoClientEmail, userEmail, InstallSources.TerraBrasil);

            if (credentialInfo == null)
            {
                //CredentialInformation not found try to find user with provided email - it's a mess but its necessary

                credentialInformationBusiness = new CredentialInformationBusiness(installAttributes, logger);
                // Falls back to an exact email match among the installation's users when the
                // credential was removed, for example by a cancel event.
                user = userBusiness.ListUnchanged().FirstOrDefault(u => u.Email == userEmail);
                if (user == null)
                {
                    return ServiceResult<CredentialInformation>.BuildFail("User never assigned.");
                }

                credentialInfo = credentialInformationBusiness.AssociateUniqueCredential(CredentialTypesEnum.VivoClientEmail, user.UserID, userCredential, user.Name, userEmail);
            }
            else
            {
                //Get User
                user = userBusiness.Get(credentialInfo.UserID);
                if (user == null)
                {
                    return ServiceResult<CredentialInformation>.BuildFail("Credential with no user.");
                }
            }

            //Update User as Active
            if (!user.IsActive)
            {
                user.IsActive = true;
                userBusiness.Save(user, false);
            }

            return ServiceResult<CredentialInformation>.BuildSuccess(credentialInfo);
        }

        /// <summary>
        /// On success it switches installAttributes to the credential's installation as a side
        /// effect; on any failure the attributes stay as they were.
        /// </summary>
        private ServiceResult<CredentialInformation> CheckUserCredential(string userEmail, string userCredential, RalsaZo.Common.Models.InstallSources source)
        {
            var credentialInformationBusiness = new CredentialInformationBusiness(installAttributes, logger);
            var credentialInfo = credentialInformationBusiness.GetByCredential(userCredential, CredentialTypesEnum.VivoClientEmail, userEmail, source);

            if (credentialInfo == null)
            {
                return ServiceResult<CredentialInformation>.BuildFail("Credential not found.");
            }

            var installationBusiness = new InstallBusiness(installAttributes, logger);
            var install = installationBusiness.Get(credentialInfo.InstallID);
            if (install == null)
            {
                return ServiceResult<CredentialInformation>.BuildFail($"Installation not found InstallId: {credentialInfo.InstallID}.");
            }
            // A soft-deleted installation, one with DeletedDate set, is rejected even though the
            // credential still points to it.
            if (install.DeletedDate.HasValue)
            {
                return ServiceResult<CredentialInformation>.BuildFail("Intallation has been canceled.");
            }

            UpdateInstallAttributes(install.InstallID, install.Token);
            
            return ServiceResult<CredentialInformation>.BuildSuccess(credentialInfo);
        }

        /// <summary>
        /// Returns false and leaves installAttributes unchanged when no installation matches the
        /// external code under the TerraBrasil source.
        /// </summary>
        private bool UpdateInstallAttributesByInstallationExternalCode(string installationExternalCode)
        {
            string installToken = null;
            var installationBusiness = new InstallBusiness(installAttributes, logger);
            var installId = installationBusiness.GetInstallIDByExternalCode(installationExternalCode, (int)InstallSources.TerraBrasil, false);
            if (installId != null)
            {
                var install = installationBusiness.Get((int)installId);
                if (install != null)
                {
                    installToken = install.Token;
                }

                // The switch happens even when Get returned null, in which case the new attributes
                // carry a null token.
                UpdateInstallAttributes((int)installId, installToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the installation summary through attributes that carry only the installation ID
        /// and an empty token, then builds the real attributes from that summary and the given
        /// token.
        /// </summary>
        private void UpdateInstallAttributes(int installId, string installToken)
        {
            var installInfo = new Configuration.InstallSummaryInfoBusiness(
                Models.Common.InstallAttributes.CreateFake(installId, ""), logger)
                .Get(false);

            installAttributes = Models.Common.InstallAttributes.Create(installInfo, installToken);
            // Keeps log entries written after the switch tagged with the installation now in use.
            logger.RequestInfo.InstallID = installId;
        }

        private string DecryptAESToken(string CipherTextBase64, string password)
        {
            // Uses ECB mode, PKCS7 padding, the SHA256 option, sizes of 16 and no IV position.
            // EncryotAESToken must use identical settings, or tokens encrypted by one will not
            // decrypt with the other.
            var aesManager = new AesManager(CipherMode.ECB, PaddingMode.PKCS7, AesManager.HashAlgorithmEnum.SHA256, 16, 16, AesManager.IVPositionEnum.NoIV);
            return aesManager.DecryptFromBase64(CipherTextBase64, password);
        }

        private string EncryotAESToken(string text, string password)
        {
            var aesManager = new AesManager(CipherMode.ECB, PaddingMode.PKCS7, AesManager.HashAlgorithmEnum.SHA256, 16, 16, AesManager.IVPositionEnum.NoIV);
            return aesManager.EncryptToBase64(text, password);
        }

        /// <summary>
        /// Records an audit entry of the partner exchange. Both identifiers receive the same value
        /// at every call site, and the description text is stored in TransactionCpfCnpj.
        /// </summary>
        private void SavePartnerTransaction(string externalIdentifier, string ourIdentifier,
            string jsonResponse, string documentDescription, PartnerTransactionType transactionType)
        {
            try
            {
                PartnerTransaction partnerTransaction = new PartnerTransaction
                {
                    TransactionID = ourIdentifier,
                    ExternalReference = externalIdentifier,
                    PartnerID = PartnersEnum.VivoTerra,
                    JsonResponse = jsonResponse,
                    TransactionCpfCnpj = documentDescription,
                    TransactionType = transactionType
                };

                var partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
                partnerTransactionBusiness.Save(partnerTransaction);

            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "SavePartnerTransaction Error",
                    "SavePartnerTransaction Error - " +
                    externalIdentifier +
                    " - Description: " + documentDescription +
                    "  Error: " + ex.Message,
                    MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Queues deletion of the installation's database for the current ClientId, so it must be
        /// called after installAttributes has been switched to the installation being cancelled.
        /// </summary>
        public void RequestDelete(string requestIpAddress, string requestUserAgent)
        {
            var ralsaZoMainDataAccess = new RalsaZo.DataAccess.RalsaZoMainDataAccess(installAttributes, logger);
            var install = ralsaZoMainDataAccess.Get(installAttributes.ClientId);
            if (install == null)
            {
                // A missing installation row stops the request with an exception rather than a
                // failure result.
                throw new InvalidOperationException(string.Format("Registro da instalação id_omega={0} não encontrado na tb_install", installAttributes.ClientId));
            }
            // A new upper-case GUID per call, so each user cancellation in CancelInstallation
            // queues its own deletion request.
            string cancelToken = Guid.NewGuid().ToString().ToUpper();

            try
            { 
                // The request is stored with the installation's email and a description holding
                // the caller's IP address and user agent.
                ralsaZoMainDataAccess.DeleteDatabaseInsert(cancelToken, install.Email, string.Format("IP: {0} -- Browser: {1}", requestIpAddress, requestUserAgent));
            }
            catch (Exception ex)
            {
                // The database error is wrapped with its message and kept as the inner exception,
                // so the original cause stays available to callers.
                throw new InvalidOperationException(string.Format("Erro ao executar SP: \"DeleteDatabaseInsert\" -- {0}", ex.Message), ex);
            }
        }
        #endregion
    }
}
