/*
 * Wraps a user's credential records in named database commands, each run through the Database
 * helper with the shared logger. Each method packs its arguments into a Dapper DynamicParameters
 * set whose keys must match the command's parameter names. Every method except GetByCredential
 * also sends the install's ClientId as installID, which ties the command to the install fixed at
 * construction. The lookups and both association methods return the CredentialInformation that
 * QuerySingleOrDefault yields, while InsertParentBrabedor and Delete return nothing. No field
 * changes after the constructor, so the methods need no particular call order.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Common.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Security;
using Dapper;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Security
{
    public class CredentialInformationDataAccess
    {
        /// <summary>
        /// Source of ClientId, which is added as installID in every command here except the
        /// credential lookup.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CredentialInformationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Reads the credential of one type that is linked to a user in this install.
        /// </summary>
        public CredentialInformation Get(int userID, int credentialTypeID)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("userID", userID);
            prms.Add("credentialTypeID", credentialTypeID);

            return Database.QuerySingleOrDefault<CredentialInformation>("CredentialInformationGet", prms, logger);
        }

        /// <summary>
        /// Finds a record from the credential value itself, matched with its type, the user's email
        /// and the install source rather than a user ID. No installID is added here, so the lookup
        /// does not use this instance's install.
        /// </summary>
        public CredentialInformation GetByCredential(string credential, int credentialTypeID, string userEmail, InstallSources sourceId)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("credential", credential);
            prms.Add("credentialTypeID", credentialTypeID);
            prms.Add("userEmail", userEmail);
            // The enum is cast to int so the parameter carries its numeric value.
            prms.Add("sourceId", (int)sourceId);

            return Database.QuerySingleOrDefault<CredentialInformation>("CredentialInformationGetByCredential", prms, logger);
        }

        /// <summary>
        /// Sends both this instance's install ID and a parent install ID that the caller supplies.
        /// </summary>
        public CredentialInformation GetByParentID(int installIDParent, int credentialTypeID)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("credentialTypeID", credentialTypeID);
            prms.Add("installIDParent", installIDParent);

            return Database.QuerySingleOrDefault<CredentialInformation>("CredentialInformationByParentIDGet", prms, logger);
        }


        /// <summary>
        /// Links a credential of the given type, with its key and profile details, to a user and
        /// returns what the command yields.
        /// </summary>
        public CredentialInformation Associate(int userID, int credentialTypeID, string credentialKey, string credentialUserName, string credentialPhoto, string credentialEmail)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("userID", userID);
            prms.Add("credentialTypeID", credentialTypeID);
            prms.Add("credentialKey", credentialKey);
            prms.Add("credentialUserName", credentialUserName);
            // The C# argument credentialPhoto goes out under the name credentialUserPhoto, because
            // the command's parameter name decides the key.
            prms.Add("credentialUserPhoto", credentialPhoto);
            prms.Add("credentialUserEmail", credentialEmail);

            return Database.QuerySingleOrDefault<CredentialInformation>("CredentialInformationAssociate", prms, logger);
        }

        public CredentialInformation AssociateUniqueCredential(int userID, int credentialTypeID, string credentialKey, string credentialUserName, string credentialEmail)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("userID", userID);
            prms.Add("credentialTypeID", credentialTypeID);
            prms.Add("credentialKey", credentialKey);
            prms.Add("credentialUserName", credentialUserName);
            // Adds credentialUserPhoto explicitly as null, so the command gets the same parameter
            // names as in Associate but with no photo.
            prms.Add("credentialUserPhoto", null);
            prms.Add("credentialUserEmail", credentialEmail);

            return Database.QuerySingleOrDefault<CredentialInformation>("CredentialInformationAssociateUniqueCredential", prms, logger);
        }

        /// <summary>
        /// Stores an access token against the user and credential type in this install.
        /// </summary>
        public void InsertParentBrabedor(int userID, int credentialTypeID, string brabedorAccessToken)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("userID", userID);
            prms.Add("credentialTypeID", credentialTypeID);
            prms.Add("brabedorAccessToken", brabedorAccessToken);

            Database.ExecuteScalar("InsertParentBrabedor", prms, logger);
        }

        /// <summary>
        /// Removes the user's credential of this type in the current install.
        /// </summary>
        public void Delete(int userID, int credentialTypeID)
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("userID", userID);
            prms.Add("credentialTypeID", credentialTypeID);

            Database.Execute("CredentialInformationDelete", prms, logger, 180);
        }
    }
}
