/*
 * Handles onboarding, single sign-on and webhook user events for installs tied to
 * InstallSources.Vivo, plus a per-company acceptance account kept as partner config JSON. Most
 * flows first locate an install by credential, external code or domain, then call
 * UpdateInstallAttributes. That call replaces the installAttributes field, so business objects
 * created afterwards in the same call work against that install, while objects built earlier keep
 * the old attributes. Expected failures come back as ServiceResult values instead of exceptions.
 * Successful operations record a PartnerTransaction, and a failure to save it is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Security;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Vivo;
using RalsaZo.Models.Person;
using RalsaZo.Models.Register;
using RalsaZo.Models.Security;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    using User = RalsaZo.Models.Person.User;
    using Install = RalsaZo.Models.RalsaZoMain.Install;
    using ClientInfo = RalsaZo.Models.Partners.VivoTerra.ClientInfo;
    public class VivoBusiness
    {
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Built from the attributes passed to the constructor and never rebuilt, so it is
        /// unaffected when UpdateInstallAttributes later switches installAttributes.
        /// </summary>
        private readonly VivoDataAccess vivoDataAccess;

        /// <summary>
        /// Not readonly because UpdateInstallAttributes replaces it mid-operation to act on another
        /// install.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public VivoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.vivoDataAccess = new VivoDataAccess(installAttributes, logger);
        }

        public VivoAccount GetAccount()
        {
            VivoAccount vivoAccount = null;

            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Vivo);
            if (!string.IsNullOrEmpty(config?.ConfigJson))
            {
                vivoAccount = JsonHelper.Deserialize<VivoAccount>(config.ConfigJson);
            }

            // Never returns null: a missing config or empty JSON yields a fresh VivoAccount.
            return vivoAccount ?? new VivoAccount();
        }

        public bool VivoConfigClientAccountSave(VivoAccount account)
        {
            // Stamps the acceptance time with local time before serializing, so the stored value
            // reflects the moment of saving.
            account.DateAccept = DateTime.Now;
            var configJson = JsonHelper.Serialize(account, false, false);
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Vivo, configJson);
            // Always returns true; failures inside the save surface only as exceptions.
            return true;
        }

        public ClientInfo GetClientInfo()
        {
            var vivoAccount = GetAccount();

            if (vivoAccount == null || !vivoAccount.Accept)
                throw new InvalidOperationException("Cliente não encontrado");

            // Looks up client info by the UserID stored in the accepted account.
            return this.vivoDataAccess.GetClientInfo(vivoAccount.UserID);
        }

        /// <summary>
        /// Registers a new vivo installation
        /// </summary>
        public ServiceResult RegisterNewInstallation(VivoNewInstallationRequest request)
        {
            // Checked before OnlyNumbers so a null CNPJ gets its own message instead of reaching
            // validation.
            if (request.Company.CNPJ == null)
            {
                return ServiceResult.BuildFail("Problemas ao iniciar o processo de onboarding -- CNPJ não preenchido");
            }

            // Validation sees digits only, so a formatted CNPJ with dots, slash and dash is
            // accepted as long as the digits form a valid CNPJ.
            if (!Validation.IsCnpj(Application.OnlyNumbers(request.Company.CNPJ)))
            {
                return ServiceResult.BuildFail("Problemas ao iniciar o processo de onboarding -- CNPJ inválido");
            }

            // String interpolation renders a null part as empty, so FirstName "Ana" with a null
            // LastName gives "Ana " (trailing space).
            string responsibleName = $"{request.User.FirstName} {request.User.LastName}";

            //Description: Cria um novo install
            var ret = CreateNewVivoInstallation(request.Company, request.StoreAcronym, responsibleName);
            // On success the call has already switched installAttributes to the found or created
            // install, which CreateNewUser then relies on.
            if (!ret.Success)
                return ret;

            //Verify install.
            if (ret.Result == null)
                throw new Exception("Problemas ao iniciar o processo de onboarding -- Install is null");

            //create and assign credential information to install
            var process = CreateNewUser(request.User, request.User.Email, ret.Result);
            // The install is not rolled back when user creation fails; a retry reuses it through
            // the domain lookup.
            if (!process.Success)
            {
                this.logger.WriteError(null, "RegisterNewInstallation failed 2", "CreateNewUser returned message: " + process.ErrorMessage, System.Reflection.MethodBase.GetCurrentMethod());
                return process;
            }

            // Built from the CNPJ as received (not reduced to digits) and the local time formatted
            // by the current culture.
            var transactionIdentifier = $"VIVO-{request.Company.CNPJ}-{DateTime.Now}";
            this.SavePartnerTransaction(
                transactionIdentifier, //externalIdentifier
                transactionIdentifier, // ourIdentifier
                JsonHelper.Serialize(ret.Result),  //jsonResponse
                "Vivo - Register new installation", //documentDescription
                PartnerTransactionType.Vivo_Create_Installation);

            // Returns the user-creation result, which carries no install data.
            return process;
        }

        public ServiceResult<VivoSingleSignOn> BuildVivoSingleSignOnURL(string token)
        {
            string AESPassword = RalsaZo.Library.Configuration.GetString("Vivo:WebHook:AESPassword");

            if (AESPassword == null)
                return ServiceResult<VivoSingleSignOn>.BuildFail("Vivo:WebHook:AESPassword not found at web.config");

            // The token is expected to be Base64 AES ciphertext of VivoSingleSignOnRequest JSON,
            // the reverse of what EncryptUser produces.
            VivoSingleSignOnRequest singleSignOnUser = JsonHelper.Deserialize<VivoSingleSignOnRequest>(DecryptAESToken(token, AESPassword));
            if (singleSignOnUser == null)
                return ServiceResult<VivoSingleSignOn>.BuildFail("SigleSignOnRequest is invalid (DecryptAESToken error?)");

            string email = singleSignOnUser.email;

            var businessCredentialInformation = new CredentialInformationBusiness(this.installAttributes, this.logger);
            // The email serves both as the credential value and as the email argument of the
            // lookup.
            var credential = businessCredentialInformation.GetByCredential(email, CredentialTypesEnum.Email, email, InstallSources.Vivo);
            if (credential == null)
                return ServiceResult<VivoSingleSignOn>.BuildFail("Credential not found.");

            var installBusiness = new InstallBusiness(this.installAttributes, this.logger);
            var installation = installBusiness.Get(credential.InstallID);
            if (installation == null)
                return ServiceResult<VivoSingleSignOn>.BuildFail(string.Format("Installation not found InstallId: {0}.", credential.InstallID));

            //Check if Account has been canceled.
            if (installation.DeletedDate != null)
                return ServiceResult<VivoSingleSignOn>.BuildFail("Intallation has been canceled.");

            // Switches context before UserBusiness is created so the user is read from the
            // credential's install.
            this.UpdateInstallAttributes(installation.InstallID, installation.Token);

            var userBusiness = new UserBusiness(this.installAttributes, this.logger);
            var user = userBusiness.Get(credential.UserID);
            if (user == null)
                return ServiceResult<VivoSingleSignOn>.BuildFail("Credential with no user.");

            if (!user.IsActive)
                return ServiceResult<VivoSingleSignOn>.BuildFail("User is suspended.");

            var transactionIdentifier = $"VIVO-{email}-{DateTime.Now}";
            this.SavePartnerTransaction(
                transactionIdentifier, //externalIdentifier
                transactionIdentifier, // ourIdentifier
                JsonHelper.Serialize(singleSignOnUser),  //jsonResponse
                "Vivo - Single Sign On ", //documentDescription
                PartnerTransactionType.Vivo_Single_Sign_on);
            
            // Returns the resolved identifiers rather than a URL; SourceID is the numeric value of
            // InstallSources.Vivo.
            return ServiceResult<VivoSingleSignOn>.BuildSuccess(new VivoSingleSignOn() { UserID = credential.UserID, InstallID = installation.InstallID, SourceID = (int)InstallSources.Vivo });
        }

        /// <summary>
        /// If event is cancel, call CancelInstallationUser. If event is suspend, calls SuspendInstallationUser
        /// </summary>
        public ServiceResult HandleUserEvent(string eventType, VivoUser vivoUser, VivoCompany vivoCompany)
        {
            var credentialBusiness = new CredentialInformationBusiness(this.installAttributes, this.logger);

            // Event names must match exactly and are case-sensitive; any other value, including
            // null, gives a failed result.
            switch (eventType)
            {
                case "suspend":
                    // vivoUser must be non-null for every recognised event; vivoCompany is read
                    // only for "resume".
                    return SuspendInstallationUser(vivoUser.Email, vivoUser.UserCredential);

                case "cancel":
                    return CancelInstallationUser(vivoUser);

                case "resume":
                    // Resume re-creates the credential when needed and reactivates the user,
                    // reversing both suspend and cancel.
                    return this.AssociateUniqueCredential(vivoUser.UserCredential, vivoUser.Email, vivoCompany.InstallationExternalCode);

                default:
                    return ServiceResult.BuildFail("Invalid Event Type");
            }
        }

        /// <summary>
        /// Suspend an user from a vivo installation
        /// </summary>
        public ServiceResult SuspendInstallationUser(string userEmail, string userCredential)
        {
            // On success this has already switched installAttributes to the credential's install,
            // so the UserBusiness below reads from that install.
            var credentialVerification = this.CheckUserCredential(userEmail, userCredential);
            if (!credentialVerification.Success)
                return credentialVerification;

            var userBusiness = new UserBusiness(this.installAttributes, this.logger);
            var user = userBusiness.Get(credentialVerification.Result.UserID);

            // A credential whose user no longer exists counts as success, and no transaction is
            // recorded.
            if (user == null)
                return ServiceResult.BuildSuccess();

            // Suspension only deactivates the user; the credential stays, so single sign-on then
            // fails with "User is suspended."
            user.IsActive = false;
            userBusiness.Save(user);

            var transactionIdentifier = $"VIVO-{userEmail}-{DateTime.Now}";
            this.SavePartnerTransaction(
                transactionIdentifier, //externalIdentifier
                transactionIdentifier, // ourIdentifier
                "{\"userEmail\":\"" + userEmail + "\",\"userCredential\":\"" + userCredential + "\"}",  //jsonResponse
                "Vivo - User suspension event ", //documentDescription
                PartnerTransactionType.Vivo_User_Event);


            return ServiceResult.BuildSuccess();
        }

        /// <summary>
        /// Remove the user credential (user will be hidden from cash registers)
        /// </summary>
        public ServiceResult CancelInstallationUser(VivoUser vivoUser)
        {
            var credentialVerification = this.CheckUserCredential(vivoUser.Email, vivoUser.UserCredential);
            if (!credentialVerification.Success)
                return credentialVerification;

            var credentialBusiness = new CredentialInformationBusiness(this.installAttributes, this.logger);
            // Removes the credential of the type found in the lookup for that user; the user
            // record itself is kept.
            credentialBusiness.Remove(credentialVerification.Result.UserID, (CredentialTypesEnum)credentialVerification.Result.CredentialTypeID);

            var transactionIdentifier = $"VIVO-{vivoUser.Email}-{DateTime.Now}";
            this.SavePartnerTransaction(
                transactionIdentifier, //externalIdentifier
                transactionIdentifier, // ourIdentifier
                JsonHelper.Serialize(vivoUser),  //jsonResponse
                "Vivo - User Cancellation event ", //documentDescription
                PartnerTransactionType.Vivo_User_Event);


            return ServiceResult.BuildSuccess();
        }

        public ServiceResult CancelInstallation(VivoCompany vivoCompany)
        {
            //Locate and install and set the install attributes.
            var ret = this.UpdateInstallAttributesByInstallationExternalCode(vivoCompany.InstallationExternalCode);
            // Fails without side effects when no install matches the external code.
            if (!ret)
            {
                return ServiceResult.BuildFail("Invalid Installation External Code: " + vivoCompany.InstallationExternalCode);
            }

            //Get all users from installation.
            var userBusiness = new UserBusiness(this.installAttributes, this.logger);
            // Lists users of the target install because the UserBusiness is created after the
            // switch above.
            List<User> instalUsers = userBusiness.ListUnchanged();
            instalUsers.ForEach(user =>
            {
                // Each per-user cancellation runs CheckUserCredential again, which can switch
                // installAttributes to the install of the credential it finds.
                var result = this.CancelInstallationUser(new VivoUser(user.UserID, user.Name, user.Name, user.Email, null, null));
                if (!result.Success)
                {
                    // A failing user is logged and the loop goes on, so the overall result stays
                    // successful.
                    this.logger.WriteError(null, "CancelInstallation failed.", $"Failed for user Id: [{user.UserID}] {user.Name} Installation {installAttributes.ClientId} Erro: {result.ErrorMessage}", System.Reflection.MethodBase.GetCurrentMethod());
                }
                return;
            });


            // Falls back to the external code when the company payload has no CNPJ.
            var transactionIdentifier = $"VIVO-{vivoCompany.CNPJ ?? vivoCompany.InstallationExternalCode}-{DateTime.Now}";
            this.SavePartnerTransaction(
                transactionIdentifier, //externalIdentifier
                transactionIdentifier, // ourIdentifier
                JsonHelper.Serialize(vivoCompany),  //jsonResponse
                "Vivo - Install Cancellation event ", //documentDescription
                PartnerTransactionType.Vivo_Cancel_Installation
                );


            return ServiceResult.BuildSuccess();
        }

        #region Private methods

        /// <summary>
        /// Public despite sitting in this region, and the counterpart of the token decryption in
        /// BuildVivoSingleSignOnURL.
        /// </summary>
        public string EncryptUser(VivoSingleSignOnRequest singleSignOnUser)
        {
            string AESPassword = RalsaZo.Library.Configuration.GetString("Vivo:WebHook:AESPassword");

            if (AESPassword == null)
                return "Vivo:WebHook:AESPassword not found at web.config";

            return EncryotAESToken(JsonHelper.Serialize(singleSignOnUser), AESPassword);
        }

        /// <summary>
        /// Description: Cria um novo install
        /// </summary>
        private ServiceResult<Install> CreateNewVivoInstallation(VivoCompany vivoCompany, string storeAcronym, string responsibleName)
        {
            var businessInstall = new InstallBusiness(this.installAttributes, this.logger);

            RegisterBusiness registerBusiness = new RegisterBusiness(this.installAttributes, this.logger);

            CreateRequest registerInstall = null;

            var vivoInstallationId = businessInstall.GetInstallIDByExternalCode(vivoCompany.InstallationExternalCode, (int)InstallSources.Vivo);

            string vivoInstallDomain = "vivo";
            // The domain is "vivo" followed by the CNPJ digits, e.g. CNPJ "12.345.678/0001-90"
            // gives "vivo12345678000190", so one CNPJ maps to at most one install.
            string finalDomain = $"{vivoInstallDomain}{Application.OnlyNumbers(vivoCompany.CNPJ)}";

            var cnpjInstallationId = businessInstall.GetInstallIDByDomain(finalDomain);
            // Domain found: the existing install is reused, but only if both identifiers agree.
            // The install under the external code, if any, must be the same one, and the install's
            // own ExternalCode must equal the received code.
            if (cnpjInstallationId != null)
            {
                //Verifica se Externalcode está vinculado
                if (vivoInstallationId != null)
                {
                    if (cnpjInstallationId != vivoInstallationId)
                    {
                        //Domain and ExternalCode referencia instalações diferentes.
                        return ServiceResult<Install>.BuildFail("Invalid Installation: Domain [" + finalDomain + "] and ExternalCode [" + vivoCompany.InstallationExternalCode  +"] reference different Installations.");
                    }
                }

                //Get current installation
                Install instal = new InstallBusiness(this.installAttributes, this.logger).Get(cnpjInstallationId.Value);
                if (instal.ExternalCode != vivoCompany.InstallationExternalCode)
                {
                    return ServiceResult<Install>.BuildFail("Invalid Installation: Domain [" + finalDomain + "] has a diffent ExternalCode [" + instal.ExternalCode + "] vs received externalCode [" + vivoCompany.InstallationExternalCode + "] ");
                }

                //installation found.
                registerInstall = new CreateRequest();
                registerInstall.InstallID = instal.InstallID;
                registerInstall.Token = instal.Token;
                registerInstall.Domain = instal.Domain;
            }


            // No install has this domain yet, so a new one is registered with the external code
            // and the computed domain.
            if (cnpjInstallationId == null)
            {
                var requestResult = registerBusiness.CreateNewInstallation(vivoCompany.CompanyName, vivoCompany.CNPJ, storeAcronym, vivoCompany.Email, vivoCompany.Phone, 
                    vivoCompany.InstallationExternalCode /*externalCode*/,
                    responsibleName /*registerName*/,
                    InstallSources.Vivo, finalDomain, (Application.GetEnvironment() != ApplicationEnvironmentEnum.Production) ? "nu123456" : null);

                if (!requestResult.Success)
                {
                    return ServiceResult<Install>.BuildFail(requestResult);
                }

                registerInstall = requestResult.Result;
            }

            // Guards against a successful registration result that carries no data.
            if (registerInstall == null)
            {
                return ServiceResult<Install>.BuildFail("Problemas no processo de onboarding -- RegisterInstall is null");
            }

            // From here on installAttributes points at the found or created install;
            // businessInstall keeps its older attributes but reads by explicit ID below.
            this.UpdateInstallAttributes(registerInstall.InstallID, registerInstall.Token);

            return ServiceResult<Install>.BuildSuccess(businessInstall.Get(registerInstall.InstallID));
        }

        /// <summary>
        /// Create a new user with Vivo Prototipo profile
        /// </summary>
        private ServiceResult CreateNewUser(VivoUser vivoUser, string userCredential, Install install)
        {
            var businessCredentialInformation = new CredentialInformationBusiness(this.installAttributes, this.logger);
            // The caller passes the user's email as userCredential, so the lookup uses the email
            // on both sides.
            var credential = businessCredentialInformation.GetByCredential(userCredential, CredentialTypesEnum.Email, vivoUser.Email, InstallSources.Vivo);
            if (credential == null)
            {
                var businessUser = new UserBusiness(this.installAttributes, this.logger);
                // Reuses a user of the current install with the same email before creating one,
                // which avoids duplicate users across retries.
                var user = businessUser.ListUnchanged().FirstOrDefault(u => u.Email == vivoUser.Email);

                if (user == null)
                {
                    user = new User()
                    {
                        ProfileID = 1,
                        Login = vivoUser.Email,
                        Password = (Application.GetEnvironment() != ApplicationEnvironmentEnum.Production) ? "12345" : Application.GeneratePassword(),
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
                    user = businessUser.Save(user);
                }

                // Links the new or reused user to the credential in the current install.
                credential = businessCredentialInformation.AssociateUniqueCredential(CredentialTypesEnum.Email, user.UserID, userCredential, user.Name, vivoUser.Email);
            }
            else if (credential.InstallID != install.InstallID)
            {
                return ServiceResult.BuildFail("User Credential already used by another installation.");
            }

            return ServiceResult.BuildSuccess();
        }

        private ServiceResult<CredentialInformation> AssociateUniqueCredential(string userCredential, string userEmail, string installationExternalCode)
        {
            //Locate and install and set the install attributes.
            var ret = this.UpdateInstallAttributesByInstallationExternalCode(installationExternalCode);
            if (!ret)
            {
                return ServiceResult<CredentialInformation>.BuildFail("Invalid Installation External Code: " + installationExternalCode);
            }

            User user = null;
            var userBusiness = new UserBusiness(this.installAttributes, this.logger);
            var credentialBusiness = new CredentialInformationBusiness(this.installAttributes, this.logger);

            var credential = credentialBusiness.GetByCredential(userCredential, CredentialTypesEnum.Email, userEmail, InstallSources.Vivo);
            if (credential == null)
            {
                //Search user
                credentialBusiness = new CredentialInformationBusiness(this.installAttributes, this.logger);
                // A user is matched by exact email within that install; a missing user fails
                // instead of being created, unlike CreateNewUser.
                user = userBusiness.ListUnchanged().FirstOrDefault(u => u.Email == userEmail);

                if (user == null)
                {
                    return ServiceResult<CredentialInformation>.BuildFail("User never assigned.");
                }

                credential = credentialBusiness.AssociateUniqueCredential(CredentialTypesEnum.Email, user.UserID, userCredential, user.Name, userEmail);
            }
            else
            {
                user = userBusiness.Get(credential.UserID);
                if (user == null)
                {
                    return ServiceResult<CredentialInformation>.BuildFail("Credential with no user.");
                }
            }

            // Reactivation runs on both paths, so resume also lifts a suspension left by
            // SuspendInstallationUser.
            if (!user.IsActive)
            {
                user.IsActive = true;
                userBusiness.Save(user);
            }

            return ServiceResult<CredentialInformation>.BuildSuccess(credential);
        }

        /// <summary>
        /// verify if user can be modified.
        /// </summary>
        private ServiceResult<CredentialInformation> CheckUserCredential(string userEmail, string userCredential)
        {
            //Locate Credential
            var businessCredentialInformation = new CredentialInformationBusiness(this.installAttributes, this.logger);
            // The credential is found across installs, which is how the owning install is
            // discovered.
            var credential = businessCredentialInformation.GetByCredential(userCredential, CredentialTypesEnum.Email, userEmail, InstallSources.Vivo);
            if (credential == null)
                return ServiceResult<CredentialInformation>.BuildFail("Credential not found.");

            //Locate and install and set the install attributes.
            var installBusiness = new InstallBusiness(this.installAttributes, this.logger);
            var installation = installBusiness.Get(credential.InstallID);
            if (installation == null)
                return ServiceResult<CredentialInformation>.BuildFail(string.Format("Installation not found InstallId: {0}.", credential.InstallID));

            //Check if Account has been canceled.
            if (installation.DeletedDate != null)
                return ServiceResult<CredentialInformation>.BuildFail("Intallation has been canceled.");

            // Callers depend on this side effect: after success, installAttributes refers to the
            // credential's install.
            this.UpdateInstallAttributes(installation.InstallID, installation.Token);

            return ServiceResult<CredentialInformation>.BuildSuccess(credential);
        }

        private bool UpdateInstallAttributesByInstallationExternalCode(string installationExternalCode)
        {
            //Locate and install and set the install attributes.
            string InstallApp = null;
            var installBusiness = new InstallBusiness(this.installAttributes, this.logger);
            // The lookup is limited to the InstallSources.Vivo source, so an equal external code
            // from another source does not match.
            int? installId = installBusiness.GetInstallIDByExternalCode(installationExternalCode, (int)InstallSources.Vivo, false);
            if (installId != null)
            {
                var installation = installBusiness.Get((int)installId);
                if (installation != null)
                {
                    InstallApp = installation.Token;
                }
                // Switches context even when the install row is missing, in which case the token
                // is null and the method still returns true.
                this.UpdateInstallAttributes((int)installId, InstallApp);
                return true;
            }
            return false;
        }

        private void UpdateInstallAttributes(int installId, string installToken)
        {
            // Temporary attributes carrying only the ID are enough to read the summary info needed
            // to build the real attributes.
            var businessInstallSummaryInfo = new InstallSummaryInfoBusiness(InstallAttributes.CreateFake(installId), this.logger);
            var installSummaryInfo = businessInstallSummaryInfo.Get();

            this.installAttributes = InstallAttributes.Create(installSummaryInfo, installToken);
            // Tags later log entries of this request with the install now being acted on.
            this.logger.RequestInfo.InstallID = installId;
        }

        private string DecryptAESToken(string CipherTextBase64, string password)
        {
            // Uses ECB mode with PKCS7 padding; the sender must use the same mode, padding and
            // password for the JSON to come back intact.
            return new AesManager(System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7)
                .DecryptFromBase64(CipherTextBase64, password);
        }

        private string EncryotAESToken(string text, string password)
        {
            return new AesManager(System.Security.Cryptography.CipherMode.ECB, System.Security.Cryptography.PaddingMode.PKCS7)
                .EncryptToBase64(text, password);
        }

        private void SavePartnerTransaction(string externalIdentifier, string ourIdentifier, string jsonResponse, string documentDescription, PartnerTransactionType transactionType)
        {
            try
            {
                PartnerTransaction partnerTransaction = new PartnerTransaction();
                // The same identifier is stored as both the internal and the external reference.
                partnerTransaction.TransactionID = ourIdentifier;
                partnerTransaction.ExternalReference = externalIdentifier;
                partnerTransaction.PartnerID = PartnersEnum.Vivo;
                partnerTransaction.JsonResponse = jsonResponse;
                partnerTransaction.TransactionCpfCnpj = documentDescription;
                partnerTransaction.TransactionType = transactionType;

                var businessPartnerTransaction = new PartnerTransactionBusiness(this.installAttributes, this.logger);
                businessPartnerTransaction.Save(partnerTransaction);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so a failed audit record never changes the
                // outcome of the operation that called it.
                logger.WriteError(e, "SavePartnerTransaction Error", $"SavePartnerTransaction Error - {externalIdentifier} - Description: {documentDescription}  Error: {e.Message}", System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        #endregion
    }
}
