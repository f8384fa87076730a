using RalsaZo.Authorization.WebApi.WebApiClient;
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token;
using RalsaZo.DataAccess.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Security;
using System;
using User = RalsaZo.Models.Person.User;

namespace RalsaZo.Business.Security
{
    /// <summary>
    /// Logins of the users of an install (login names are stored RC4-encrypted with the install ID).
    /// </summary>
    public class UserLoginBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UserLoginBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Finds the login of a branch install by user ID or encrypted login name and returns that
        /// user's record, read under the branch install; null when there is no such login.
        /// </summary>
        public User GetBranchLoginInfo(int installID, int? userID = null, string name = null, string email = null)
        {
            var loginInfo = new UserLoginDataAccess(installAttributes, logger).GetBranchLoginInfo(installID, userID, name, email);
            if (loginInfo == null)
                return null;

            return new UserBusiness(InstallAttributes.CreateFake(installID, ""), logger).Get(loginInfo.UserID);
        }

        /// <summary>
        /// Signs the user in on the given domain through the authorization API ("ApiAuthorizationUrl"
        /// setting) and returns the status it answered, with the token when it succeeded.
        /// </summary>
        public AuthenticateService AuthenticateUserWithDomain(string login, string password, string domain)
        {
            var client = new Client(new Uri(RalsaZo.Library.Configuration.GetString("ApiAuthorizationUrl")));
            var response = client.TokenAuthenticateUser(new AuthenticateUserRequest { Login = login, Password = password, Domain = domain });

            return new AuthenticateService
            {
                StatusID = (int)response.StatusID,
                StatusName = response.StatusName,
                AuthSessionStatusID = response.AuthSessionStatusID,
                AuthSessionStatusName = response.AuthSessionStatusName,
                Token = response.Token,
                ExpireIn = response.ExpireIn
            };
        }
    }
}
