/*
 * Lists the companies tied to a user's credentials and switches that access on or off. Each call
 * sends the installation's ClientId with a credential type from CredentialTypesEnum to a named
 * command through the shared Database helper. The two accessible-list methods differ only in which
 * command they run, and both fall back to a userID of 2 when the caller passes none. No state is
 * shared between calls beyond the injected installation attributes and logger.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Security;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Configuration
{
    public class CompanyRelatedDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger Logger;

        public CompanyRelatedDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.Logger = logger;
        }
        /// <summary>
        /// Omitting userID queries for user 2; no calling user is looked up here, so pass the id
        /// whenever a specific user's companies are wanted.
        /// </summary>
        public List<CompanyRelated> CompanyAccessibleListAside(CredentialTypesEnum credentialTypeID,
            int userID = 2)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            dynamicParameters.Add("userID", userID);
            dynamicParameters.Add("credentialTypeID", credentialTypeID);

            return Database.Query<CompanyRelated>("CompanyAccessibleListAside"
                , dynamicParameters, this.Logger);
        }

        public List<CompanyRelated> CompanyAccessibleList(CredentialTypesEnum credentialTypeID,
            int userID = 2)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            dynamicParameters.Add("userID", userID);
            dynamicParameters.Add("credentialTypeID", credentialTypeID);

            return Database.Query<CompanyRelated>("CompanyAccessibleList"
                , dynamicParameters, this.Logger);
        }

        /// <summary>
        /// No user id is sent, so the result depends only on the installation and the credential
        /// type.
        /// </summary>
        public List<CompanyRelated> CompanyWithAccessList(CredentialTypesEnum credentialTypeID)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            dynamicParameters.Add("credentialTypeID", credentialTypeID);

            return Database.Query<CompanyRelated>("CompanyWithAccessList"
                , dynamicParameters, this.Logger);
        }

        /// <summary>
        /// One method serves both directions: active, true or false, goes straight to the command
        /// together with the user and the credential type.
        /// </summary>
        public void ChangeStatusCompanyWithAccess(int UserId, CredentialTypesEnum credentialTypeID, bool active)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", this.installAttributes.ClientId);
            dynamicParameters.Add("UserID", UserId);
            dynamicParameters.Add("CredentialTypeID", credentialTypeID);
            dynamicParameters.Add("Active", active);

            Database.QuerySingleOrDefault<CompanyRelated>("ChangeStatusCompanyWithAccess"
                , dynamicParameters, this.Logger);
        }
    }
}
