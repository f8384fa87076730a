/*
 * Manages access profiles, their page permissions and the users assigned to them through stored
 * procedures, mostly scoped by the install's ClientId. Detailed reads return three result sets
 * (profiles, permissions and users) that are joined in memory. Before it is returned, each user's
 * Login has a prefix stripped and is decrypted. Every write (insert, rename, permission save,
 * activation toggle and delete) is followed by a fresh read through Get or ListProfile, so callers
 * receive the stored state and not their own input.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Security;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Configuration
{
    public class PermissionConfigurationDataAccess
    {
        readonly private InstallAttributes installAttributes;
        readonly private ILogger logger;

        public PermissionConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns bare profiles, with no permissions or users attached, unlike ListProfile.
        /// </summary>
        public List<Profile> SimpleList()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<Profile>("ProfileSimpleList", parameters, logger);
        }

        public List<Profile> ListProfile()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // The generic arguments must follow the order of the result sets: profiles first, then
            // permissions, then users.
            var results = Database.QueryMultiple<Profile, Permission, User>("ProfileList", parameters, logger, 180);
            var profiles = results.Result1;
            var permissions = results.Result2;
            var users = results.Result3;

            profiles.ForEach(x =>
            {
                // Each profile receives the permissions whose ProfileID matches its own, and
                // permissions that match no profile are dropped.
                x.Permissions = permissions.Where(i => i.ProfileID == x.ProfileID).ToList();
            });

            users.ForEach(x =>
            {
                // Logins that start with "user" lose everything up to and including the first
                // underscore, so "user12_abc" becomes "abc". If there is no underscore, IndexOf
                // returns -1 and Substring(0) keeps the whole string.
                x.Login = x.Login.StartsWith("user") ? x.Login.Substring(x.Login.IndexOf('_') + 1) : x.Login;
                // The remaining text is passed, together with the install's ClientId, to
                // RC4Helper.Decrypt, and the result replaces Login.
                x.Login = RC4Helper.Decrypt(installAttributes.ClientId, x.Login);
            });

            profiles.ForEach(x =>
            {
                // Users are attached only after decryption, so each profile's Users list holds the
                // decrypted logins.
                x.Users = users.Where(i => i.ProfileID == x.ProfileID).ToList();
            });

            return profiles;
        }

        public Profile Get(int profileID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("profileID", profileID);

            var results = Database.QueryMultiple<Profile, Permission, User>("ProfileGet", parameters, logger, 180);
            // Only the first profile row is used, and an empty first result set makes Get return
            // null without touching permissions or users.
            var gp = results.Result1.FirstOrDefault();
            if (gp == null)
                return null;
            // All rows of the second set are assigned without filtering, because the procedure has
            // already been given this profileID.
            gp.Permissions = results.Result2;
            var users = results.Result3;

            users.ForEach(x =>
            {
                x.Login = x.Login.StartsWith("user") ? x.Login.Substring(x.Login.IndexOf('_') + 1) : x.Login;
                x.Login = RC4Helper.Decrypt(installAttributes.ClientId, x.Login);
            });

            gp.Users = users;

            return gp;
        }

        public Profile Insert(Profile profile)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", profile.Name);
            // A ProfileID of 0 means id_profile is not sent at all, and any other value is passed
            // through.
            if (profile.ProfileID != 0)
                parameters.Add("id_profile", profile.ProfileID);

            var profileID = Database.ExecuteScalar("ProfileInsert", parameters, logger);

            // The scalar result is used as the ID to read back, so the return value is null if Get
            // finds no such profile.
            return Get(profileID);
        }

        public List<Permission> ListPermission(int profileID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("profileID", profileID);

            return Database.Query<Permission>("PermissionList", parameters, logger);
        }

        public List<Permission> GetPermissionBuyer()
        {
            var parameters = new DynamicParameters();
            // Fixed values are sent here in place of the install's ClientId and a caller-supplied
            // profile ID.
            parameters.Add("installID", 0);
            parameters.Add("profileID", -1);

            return Database.Query<Permission>("PermissionList", parameters, logger);
        }

        public Profile SavePermissions(int profileID, List<Permission> permissions)
        {
            // An empty list skips the database write and simply returns the profile as currently
            // stored.
            if (permissions.Count == 0)
                return this.Get(profileID);

            DataTable permissionsParameter = this.CreateMultiplePermissionsParameter(permissions);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("profileID", profileID);
            // The whole permission set travels as one table-valued parameter, so it is saved in a
            // single procedure call.
            parameters.Add("Permissions", Database.GetTableValueParameter(permissionsParameter, "dbo.MultiplePermissionsInsertTableType"));

            Database.Execute("PermissionMultipleInsert", parameters, logger);

            return this.Get(profileID);
        }

        public Profile Update(Profile profile)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("profileID", profile.ProfileID);
            parameters.Add("name", profile.Name);

            Database.Execute("ProfileUpdate", parameters, logger);

            return Get(profile.ProfileID);
        }

        public List<Profile> ToggleProfileIsActive(int profileID, int? newProfileID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("profileID", profileID);
            // newProfileID is sent only when it has a value, and otherwise the procedure receives
            // no such parameter.
            if (newProfileID != null)
                parameters.Add("newProfileID", newProfileID);

            Database.Execute("ProfileToggleIsActive", parameters, logger);

            // Returns the full reloaded profile list, not just the profile that was toggled.
            return ListProfile();
        }

        public List<Profile> Delete(int profileID, int newProfileID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("profileID", profileID);
            // Unlike the toggle, this call always sends newProfileID.
            parameters.Add("newProfileID", newProfileID);

            Database.Execute("ProfileDelete", parameters, logger);

            return ListProfile();
        }

        private DataTable CreateMultiplePermissionsParameter(List<Permission> Permissions)
        {
            // These columns shape the rows sent as dbo.MultiplePermissionsInsertTableType, so
            // their order and types must stay in step with that type.
            DataTable registerPermissionParameter = new DataTable();
            registerPermissionParameter.Columns.Add("PermissionID", typeof(int));
            registerPermissionParameter.Columns.Add("PageID", typeof(int));
            registerPermissionParameter.Columns.Add("CanView", typeof(int));
            registerPermissionParameter.Columns.Add("CanInsert", typeof(int));
            registerPermissionParameter.Columns.Add("CanUpdate", typeof(int));
            registerPermissionParameter.Columns.Add("CanDelete", typeof(int));

            foreach (var permission in Permissions)
            {
                // The flag columns are ints, so each bool is stored as 1 or 0; for example,
                // CanView true and CanDelete false become 1 and 0.
                registerPermissionParameter.Rows.Add(
                    permission.PermissionID,
                    permission.PageID,
                    permission.CanView ? 1 : 0,
                    permission.CanInsert ? 1 : 0,
                    permission.CanUpdate ? 1 : 0,
                    permission.CanDelete ? 1 : 0
                );
            }

            return registerPermissionParameter;
        }
    }
}
