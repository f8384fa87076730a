/*
 * Reads and records login information for users of an install through stored procedures. List
 * sends only the filters that are set to UserLoginInfoList. Get and GetByFacebookCredential keep
 * only its first row. GetBranchLoginInfo calls the same procedure with an install ID supplied by
 * the caller instead of this instance's ClientId.
 */
using Dapper;

using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Security;
using RalsaZo.Utils;

using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Security
{
    public class UserLoginDataAccess
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UserLoginDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Only installID and UserID are sent; no other UserLogin fields reach the procedure.
        /// </summary>
        public void InsertIfNotDuplicated(UserLogin userLogin)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("userID", userLogin.UserID);
            Database.Execute("UserLoginInsertIfNotDuplicated", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// A filter is added only when it is non-null and non-empty, so with no filters the
        /// procedure receives only installID.
        /// </summary>
        public List<UserLoginInfo> List(int? userID, string loginEncrypted = "", string passwordEncrypted = "", string email = "", string facebookCredential = "")
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            if (userID != null)
                parameters.Add("userID", userID.Value);

            if (!string.IsNullOrEmpty(loginEncrypted))
                parameters.Add("loginEncrypted", loginEncrypted);

            if (!string.IsNullOrEmpty(passwordEncrypted))
                parameters.Add("passwordEncrypted", passwordEncrypted);

            if (!string.IsNullOrEmpty(email))
                parameters.Add("email", email);

            if (!string.IsNullOrEmpty(facebookCredential))
                parameters.Add("facebookCredential", facebookCredential);

            return Database.Query<UserLoginInfo>("UserLoginInfoList", parameters, logger);
        }
        public UserLoginInfo Get(int userID)
        {
            return List(userID).FirstOrDefault();
        }

        public UserLoginInfo GetByFacebookCredential(string facebookCredential)
        {
            // The nulls are skipped just as empty strings are, so only the Facebook credential is
            // sent as a filter.
            return List(null, null, null, null, facebookCredential).FirstOrDefault();
        }

        /// <summary>
        /// Every parameter is added even when null, and the name is passed as loginEncrypted.
        /// </summary>
        public UserLoginInfo GetBranchLoginInfo(int installID, int? userID = null, string name = null, string email = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installID);
            parameters.Add("userID", userID);
            parameters.Add("loginEncrypted", name);
            parameters.Add("email", email);

            return Database.QueryFirstOrDefault<UserLoginInfo>("UserLoginInfoList", parameters, logger, CommandType.StoredProcedure);
        }
    }
}
