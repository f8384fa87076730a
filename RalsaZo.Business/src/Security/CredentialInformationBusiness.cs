/*
 * Thin pass-through layer over CredentialInformationDataAccess for reading, linking, storing and
 * removing a user's credential records. Each method builds a fresh data-access object from the two
 * constructor values and forwards its arguments. CredentialTypesEnum values are cast to their int
 * codes on the way. No state is kept between calls apart from the install attributes and logger.
 */
using RalsaZo.Models.Security;
using RalsaZo.DataAccess.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Common.Models;

namespace RalsaZo.Business.Security
{
    public class CredentialInformationBusiness
    {
        /// <summary>
        /// Install context and logger passed to every data-access object this class creates; both
        /// are set once in the constructor.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CredentialInformationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public CredentialInformation Get(int userID, int credentialTypeID)
        {
            return new CredentialInformationDataAccess(installAttributes, logger).Get(userID, credentialTypeID);
        }

        public CredentialInformation GetByCredential(string credentialKey, CredentialTypesEnum credentialType, string userEmail, InstallSources sourceId)
        {
            // The enum is cast to its underlying int, so the data layer sees the numeric
            // credential type, while sourceId goes through unchanged as an InstallSources value.
            return new CredentialInformationDataAccess(installAttributes, logger).GetByCredential(credentialKey, (int)credentialType, userEmail, sourceId);
        }

        public CredentialInformation GetByParentID(int InstallIDParent)
        {
            // The credential type is fixed at 4 here rather than taken from the caller, so this
            // lookup only reaches records of that one type.
            return new CredentialInformationDataAccess(installAttributes, logger).GetByParentID(InstallIDParent, 4);
        }

        public CredentialInformation AssociateCredential(CredentialTypesEnum credentialType, int userID, string facebookUserID, string facebookUserName, string facebookUserPhoto, string facebookUserEmail)
        {
            // Argument order changes between this method and the data-access call: userID moves
            // first and the type code second.
            return new CredentialInformationDataAccess(installAttributes, logger).Associate(userID, (int)credentialType, facebookUserID, facebookUserName, facebookUserPhoto, facebookUserEmail);
        }

        public CredentialInformation AssociateUniqueCredential(CredentialTypesEnum credentialType, int userID, string credentialKey, string userName, string userEmail)
        {
            return new CredentialInformationDataAccess(installAttributes, logger).AssociateUniqueCredential(userID, (int)credentialType, credentialKey, userName, userEmail);
        }

        public void SaveParentBrabedor(CredentialTypesEnum credentialType, int userID, string brabedorAccessToken)
        {
            new CredentialInformationDataAccess(installAttributes, logger).InsertParentBrabedor(userID, (int)credentialType, brabedorAccessToken);
        }

        public void Remove(int userID, CredentialTypesEnum credentialType)
        {
            new CredentialInformationDataAccess(installAttributes, logger).Delete(userID, (int)credentialType);
        }
    }
}
