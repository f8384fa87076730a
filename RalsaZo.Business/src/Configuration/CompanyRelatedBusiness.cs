/*
 * Delegates company-relation queries and the access toggle to CompanyRelatedDataAccess, creating a
 * new data-access object for each call from the stored install attributes and logger.
 */
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Security;
using RalsaZo.DataAccess.Configuration;

namespace RalsaZo.Business.Configuration
{
    /// <summary>
    /// Lists related companies and their access for a user, always under the GARVENIX credential
    /// type.
    /// </summary>
    public class CompanyRelatedBusiness
    {
        private readonly InstallAttributes InstallAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger Logger;

        /// <summary>
        /// construtor
        /// </summary>
        public CompanyRelatedBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.InstallAttributes = installAttributes;
            this.Logger = logger;
        }

        /// <summary>
        /// Passes the fixed credential type and the user id; it differs from CompanyAccessibleList
        /// only in which data-layer method is called.
        /// </summary>
        public List<CompanyRelated> CompanyAccessibleListAside(int userID)
        {
            var type = CredentialTypesEnum.GARVENIX;

            return new CompanyRelatedDataAccess(this.InstallAttributes, this.Logger).CompanyAccessibleListAside(type, userID);
        }

        public List<CompanyRelated> CompanyAccessibleList(int userID)
        {
            var type = CredentialTypesEnum.GARVENIX;

            return new CompanyRelatedDataAccess(this.InstallAttributes, this.Logger).CompanyAccessibleList(type, userID);
        }

        /// <summary>
        /// Takes no user id and lists by credential type alone.
        /// </summary>
        public List<CompanyRelated> CompanyWithAccessList()
        {
            var type = CredentialTypesEnum.GARVENIX;

            return new CompanyRelatedDataAccess(this.InstallAttributes, this.Logger).CompanyWithAccessList(type);
        }

        /// <summary>
        /// Turns the GARVENIX access of the given user on or off.
        /// </summary>
        public void ChangeStatusCompanyWithAccess(int UserId, bool active)
        {
            CredentialTypesEnum credential = CredentialTypesEnum.GARVENIX;

            // Here the data layer takes the user id before the credential type, while the list
            // methods pass the type first.
            new CompanyRelatedDataAccess(this.InstallAttributes, this.Logger).ChangeStatusCompanyWithAccess(UserId, credential, active);
        }

    }
}
