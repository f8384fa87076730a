/*
 * Loads page permission rows for the current install and packs each one into a compact record with
 * a one-byte permission mask. The packed list is cached in Redis per client for one hour.
 * ListInstallPermissions reads the cache first, rebuilds from List on a miss and writes the result
 * back. ClearCacheListInstallPermissions removes the same key so the next read rebuilds it.
 */
using RalsaZo.DataAccess.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Security;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.Business.Security
{
    public class PagePermissionBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PagePermissionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<PagePermission> List()
        {
            return new PagePermissionDataAccess(installAttributes, logger).List();
        }

        public List<InstallPermission> ListInstallPermissions(bool forceClearCache = false)
        {
            // The key depends only on ClientId and must match the key built in
            // ClearCacheListInstallPermissions, or clearing will miss this entry.
            string keyCache = $"InstallPermissions_{installAttributes.ClientId}";
            List<InstallPermission> result = null;

            // With forceClearCache the cached copy is skipped but not deleted; the rebuilt list
            // below overwrites it. An empty cached list is non-null and is returned as is.
            if (!forceClearCache)
            {
                result = RedisHelper.GetCache<List<InstallPermission>>(logger, keyCache);
            }

            if (result != null)
            {
                return result;
            }

            result = new List<InstallPermission>();

            var pagePermisionList = this.List();

            foreach(var item in pagePermisionList)
            {
                var installPermission = new InstallPermission();
                // Convert.ToInt16 throws OverflowException if an ID falls outside the short range.
                installPermission.PageId = Convert.ToInt16(item.PageID);
                installPermission.ProfileId = Convert.ToInt16(item.ProfileID);

                // Five flags become the top five bits of a byte, with Visible highest, and three
                // zero bits are appended. Example: Visible 1, Insert 1, Update 0, Delete 1,
                // Offline 0 gives "11010000", which is 208. Each flag must print as a single 0 or
                // 1 digit, otherwise the string is not valid base-2 and Convert.ToByte throws.
                installPermission.Permission = Convert.ToByte(
                     item.VisibleFlag.ToString() +
                     item.InsertFlag.ToString() +
                     item.UpdateFlag.ToString() +
                     item.DeleteFlag.ToString() +
                     item.OfflineFlag.ToString() +
                     "000", 2);

                result.Add(installPermission);
            }

            RedisHelper.SetCache(logger, keyCache, result, TimeSpan.FromHours(1));

            return result;

        }

        public void ClearCacheListInstallPermissions()
        {
            string keyCache = $"InstallPermissions_{installAttributes.ClientId}";
            RedisHelper.DeleteCache(logger, keyCache);
        }
    }
}
