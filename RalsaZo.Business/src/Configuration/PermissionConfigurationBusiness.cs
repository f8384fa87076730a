/*
 * Gives the permission configuration screens their profile and permission operations. Each call
 * creates a new PermissionConfigurationDataAccess from the stored install attributes and logger,
 * so no data is kept between calls. Profile saves and permission saves both clear the
 * InstallSummaryInfoBusiness cache after writing, while toggling and deleting profiles pass
 * straight through. SavePermissions loads the stored permissions first and sends only the ones
 * that differ.
 */
using KellermanSoftware.CompareNetObjects;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Security;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Configuration
{
    public class PermissionConfigurationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PermissionConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Lists  
        public List<Profile> List()
        {
            PermissionConfigurationDataAccess permissionDataAccess = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);
            List<Profile> listProfile = permissionDataAccess.ListProfile();
            return listProfile;
        }

        public List<Profile> SimpleList()
        {
            PermissionConfigurationDataAccess permissionDataAccess = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);
            List<Profile> listProfile = permissionDataAccess.SimpleList();
            return listProfile;
        }
        #endregion

        #region Profile
        public Profile Save(Profile profile)
        {
            PermissionConfigurationDataAccess permissionConfigurationDataAccess = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);

            // A profile with ProfileID -1 is treated as new only when its name is exactly
            // "Comprador First Insert", and it is then renamed to "Comprador" before the insert.
            // Any other -1 profile falls through to Update, as does every ID other than 0.
            if (profile.ProfileID == -1 && profile.Name == "Comprador First Insert")
            {
                profile.Name = "Comprador";
                profile = permissionConfigurationDataAccess.Insert(profile);
            }
            else if (profile.ProfileID == 0)
                profile = permissionConfigurationDataAccess.Insert(profile);
            else
                profile = permissionConfigurationDataAccess.Update(profile);

            // Runs after either branch, so the cached install summary data is dropped whether the
            // profile was inserted or updated.
            new InstallSummaryInfoBusiness(installAttributes, logger).ClearCache();
            return profile;
        }

        public List<Profile> ToggleProfileIsActive(int currentProfileID, int? newProfileID)
        {
            PermissionConfigurationDataAccess da = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);
            return da.ToggleProfileIsActive(currentProfileID, newProfileID);
        }

        public List<Profile> Delete(int profileID, int newProfileID)
        {
            PermissionConfigurationDataAccess permissionConfigurationDataAccess = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);
            return permissionConfigurationDataAccess.Delete(profileID, newProfileID);
        }
        #endregion

        #region Permission
        public Profile SavePermissions(Profile profile)
        {
            PermissionConfigurationDataAccess permissionConfigurationDataAccess = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);

            List<Permission> editedPermissions = new List<Permission>();
            // The stored permissions for the profile are the baseline, and each incoming
            // permission is matched to one of them by PermissionID.
            List<Permission> originalPermissions = permissionConfigurationDataAccess.ListPermission(profile.ProfileID);

            //Exclui itens que não foram alterados
            foreach (Permission permission in profile.Permissions)
            {
                Permission originalPermission = originalPermissions.FirstOrDefault(a => a.PermissionID == permission.PermissionID);

                // A permission with no stored match is sent only if at least one of its four flags
                // is set, so an unmatched one with all flags false is dropped.
                if (originalPermission == null && (permission.CanView || permission.CanInsert || permission.CanUpdate || permission.CanDelete))
                    editedPermissions.Add(permission);
                else
                {
                    if (originalPermission != null)
                    {
                        // CompareChildren false limits the comparison to the permission's own
                        // properties, so nested objects do not mark it as changed; any difference
                        // in those properties, including the flags, makes it edited.
                        CompareLogic logic = new CompareLogic() { Config = { CompareChildren = false } };
                        if (!logic.Compare(originalPermission, permission).AreEqual)
                        {
                            // A changed master permission has its PermissionID reset to 0 on the
                            // caller's own object before it is queued.
                            if (permission.IsMaster)
                                permission.PermissionID = 0;
                            editedPermissions.Add(permission);
                        }
                    }
                }
            }

            // Only the filtered list goes to the data layer, so if nothing changed it receives an
            // empty list.
            Profile result = permissionConfigurationDataAccess.SavePermissions(profile.ProfileID, editedPermissions);

            new InstallSummaryInfoBusiness(installAttributes, logger).ClearCache();

            return result;
        }

        public List<Permission> GetPermissionBuyer()
        {
            PermissionConfigurationDataAccess da = new PermissionConfigurationDataAccess(this.installAttributes, this.logger);
            return da.GetPermissionBuyer();
        }

        /// <summary>
        /// An empty list returns a new default Permission, while a non-empty list with no entry
        /// whose PageID equals the enum's integer value returns null.
        /// </summary>
        public Permission GetPermissionValue(IList<Permission> permissions, EnumPermissions permission)
        {
            Permission permissionObj = new Permission();

            if(permissions.Any())
            {
                permissionObj = permissions.FirstOrDefault(x => x.PageID == (int)permission);
            }

            return permissionObj;
        }

        #endregion
    }
}
