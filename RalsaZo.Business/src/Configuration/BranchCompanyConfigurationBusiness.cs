/*
 * Manages the link between a main company and its branch companies, plus the special user the main
 * company has inside each branch. Unbinding first deactivates the link through the data access
 * layer, then tries to deactivate that user and ignores any failure. The user is found by the
 * configured default username, encrypted with the branch ID, through the branch login lookup.
 * Users are saved with install attributes built from the branch ID rather than the current
 * install, and a newly created user is read back so callers get the stored record.
 */
using System.Collections.Generic;
using RalsaZo.Business.Security;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using RalsaZo.Models.Security;
using User = RalsaZo.Models.Person.User;

namespace RalsaZo.Business.Configuration
{
    public class BranchCompanyConfigurationBusiness
    {
        private readonly InstallAttributes InstallAttributes;
        private readonly ILogger Logger;

        public BranchCompanyConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.InstallAttributes = installAttributes;
            this.Logger = logger;
        }

        public List<BranchCompanyConfiguration> List(int userID)
        {
            // The credential type is fixed here, so every listing uses the Android app credential
            // regardless of caller.
            var credential = CredentialTypesEnum.RalsaZoAppAndroid;
            return new BranchCompanyConfigurationDataAccess(this.InstallAttributes, this.Logger).List(credential, userID);
        }

        public void UnbindBranchCompany(int mainCompanyID, int branchCompanyID)
        {
            this.Deactivate(mainCompanyID, branchCompanyID);
            // The empty catch means a failure while disabling the user is silent, and the link
            // stays deactivated either way.
            try
            {
                this.DeleteMainCompanyUser(branchCompanyID);
            }
            catch { }
        }

        private void DeleteMainCompanyUser(int branchCompanyID)
        {
            var user = this.GetMainCompanyUser(branchCompanyID);
            if (user == null) return;
            user.IsActive = false;
            new UserBusiness(InstallAttributes.CreateFake(branchCompanyID, ""), this.Logger).Save(user);
        }

        public User GetOrCreateMainCompanyUser(int branchCompanyID)
        {
            var user = this.GetMainCompanyUser(branchCompanyID);
            if (user != null)
            {
                // An existing but inactive user is reactivated and saved rather than duplicated by
                // creating a new one.
                if (!user.IsActive)
                {
                    user.IsActive = true;
                    new UserBusiness(InstallAttributes.CreateFake(branchCompanyID, ""), Logger).Save(user);
                }
                return user;
            }
            return this.CreateMainCompanyUser(branchCompanyID);
        }

        private User CreateMainCompanyUser(int branchCompanyID)
        {
            var user = new User();
            user.Login = RalsaZo.Library.Configuration.GetString("DefaultMainCompanyUsername");
            user.UserID = 0;
            // The email is built from the login and branch ID, for example login "abc" and branch
            // 12 give "abc@12", and it then salts the hash of a freshly generated password that is
            // neither kept nor returned.
            user.Email = string.Format("{0}@{1}", user.Login, branchCompanyID);
            user.Password = RalsaZo.Utils.CryptographyHelper.GetHashedPassword(user.Email, RalsaZo.Utils.Application.GeneratePassword());
            user.IsActive = true;

            new UserBusiness(InstallAttributes.CreateFake(branchCompanyID, ""), Logger).Save(user);
            // The user is reread after saving so the result carries whatever the store assigned,
            // such as its real ID in place of 0.
            return this.GetMainCompanyUser(branchCompanyID);
        }

        private User GetLoginInfo(int installID, int? userID = null, string name = null, string email = null)
        {
            // A null or empty name sends a null key, so the lookup then relies on the user ID or
            // email alone.
            var key = !string.IsNullOrEmpty(name) ? RalsaZo.Common.UtilsCommon.RC4Encrypt(installID, name) : null;
            return new UserLoginBusiness(this.InstallAttributes, this.Logger).GetBranchLoginInfo(installID, userID, key, email);
        }

        public User GetMainCompanyUser(int branchCompanyID)
        {
            return this.GetLoginInfo(branchCompanyID, null, RalsaZo.Library.Configuration.GetString("DefaultMainCompanyUsername"));
        }

        private void Deactivate(int mainCompanyID, int branchCompanyID)
        {
            new BranchCompanyConfigurationDataAccess(this.InstallAttributes, this.Logger).Deactivate(mainCompanyID, branchCompanyID);
        }
    }
}
