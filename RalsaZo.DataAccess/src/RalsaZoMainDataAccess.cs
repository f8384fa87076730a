/*
 * Every command in this class is sent to RalsaZo_Main. ConfirmInstall and Get act on whatever
 * installId the caller passes. The three request inserts record a token, email and request details
 * against the current install's ClientId. AppServiceInstallInsert builds a new install from a
 * company and its user and returns the new install ID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Models.RalsaZoServiceApp;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess
{
    /// <summary>
    /// Operations on the central RalsaZo_Main database, shared across installs.
    /// </summary>
    public class RalsaZoMainDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RalsaZoMainDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The explicit installId lets this confirm any install, not only the one this instance was
        /// built for.
        /// </summary>
        public void ConfirmInstall(int installId)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installId);
            Database.Execute(DatabaseEnum.RalsaZo_Main, "ConfirmInstall", dynamicParameters, logger, 180);
        }

        public Install Get(int installId)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installId);
            return Database.QuerySingleOrDefault<Install>(DatabaseEnum.RalsaZo_Main, "InstallGet", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// ClearDatabaseInsert, DeleteDatabaseInsert and ReactiveInstallInsert send an identical
        /// parameter set and differ only in the command name.
        /// </summary>
        public void ClearDatabaseInsert(string token, string email, string requestInfo)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("token", token);
            dynamicParameters.Add("email", email);
            dynamicParameters.Add("requestInfo", requestInfo);
            Database.Execute(DatabaseEnum.RalsaZo_Main, "ClearDatabaseInsert", dynamicParameters, logger, 180);
        }

        public void DeleteDatabaseInsert(string token, string email, string requestInfo)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("token", token);
            dynamicParameters.Add("email", email);
            dynamicParameters.Add("requestInfo", requestInfo);
            Database.Execute(DatabaseEnum.RalsaZo_Main, "DeleteDatabaseInsert", dynamicParameters, logger, 180);
        }

        public void ReactiveInstallInsert(string token, string email, string requestInfo)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("token", token);
            dynamicParameters.Add("email", email);
            dynamicParameters.Add("requestInfo", requestInfo);
            Database.Execute(DatabaseEnum.RalsaZo_Main, "ReactiveInstallInsert", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// Fields are mapped from company and user. user.Email fills both email and login,
        /// company.Id fills both domain and externalCode, and segmentID is always 9 whatever the
        /// company.
        /// </summary>
        public int? AppServiceInstallInsert(Company company, User user)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("name", user.Name);
            dynamicParameters.Add("email", user.Email);
            dynamicParameters.Add("login", user.Email);
            // The stored value comes from user.PasswordHash, not from a plain password.
            dynamicParameters.Add("password", user.PasswordHash);
            dynamicParameters.Add("domain", company.Id);
            dynamicParameters.Add("companyName", company.OfficialName);
            dynamicParameters.Add("phone", company.Phone);
            dynamicParameters.Add("segmentID", 9);
            dynamicParameters.Add("sourceID", company.SourceId);
            // A null BillingAddress, or a null field inside it, becomes an empty string. With no
            // BillingAddress at all, every address part is "" and country is "Brasil".
            dynamicParameters.Add("streetName", company.BillingAddress?.Address ?? "");
            dynamicParameters.Add("streetNumber", company.BillingAddress?.Number ?? "");
            dynamicParameters.Add("addressComplement", company.BillingAddress?.Complement ?? "");
            dynamicParameters.Add("district", company.BillingAddress?.District ?? "");
            dynamicParameters.Add("city", company.BillingAddress?.City ?? "");
            dynamicParameters.Add("state", company.BillingAddress?.State ?? "");
            dynamicParameters.Add("zipCode", company.BillingAddress?.Zipcode ?? "");
            dynamicParameters.Add("country", company.BillingAddress?.Country ?? "Brasil");
            // The install is inserted already marked as confirmed, so this path does not need
            // ConfirmInstall.
            dynamicParameters.Add("confirmed", true);
            // The CNPJ goes through Text.GetNumericCharacters rather than being sent as entered.
            dynamicParameters.Add("cnpj", Text.GetNumericCharacters(company.Cnpj));
            dynamicParameters.Add("mobilePhone", company.Whatsapp);
            dynamicParameters.Add("externalCode", company.Id);
            dynamicParameters.Add("WorkOrderTitle", company.WorkorderTitle);
            dynamicParameters.Add("IDUpstoreProvider", company.IDUpstoreProvider);

            // The insert returns a LegacyInstallKeys row. If no row comes back, clientData is null
            // and the method returns null instead of throwing.
            var clientData = Database.QuerySingleOrDefault<LegacyInstallKeys>(DatabaseEnum.RalsaZo_Main, "InstallInsert", dynamicParameters, logger, 180);
            return clientData?.InstallID;
        }
    }
}
