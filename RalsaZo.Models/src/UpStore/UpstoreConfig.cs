/*
 * Bundles UpStore settings set by its only constructor. The given list reference is kept as is, so
 * later edits to that list show through InstallsIdsEnable.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.UpStore
{
    public class UpstoreConfig
    {
        public List<int> InstallsIdsEnable { get; set; }
        public bool IsDevOrHomolog { get; set; }
        public string UpstoreMenuItemConfig { get; set; }

        public UpstoreConfig(List<int> installsIdsEnable, bool isDevOrHomolog, string upstoreMenuItemConfig)
        {
            InstallsIdsEnable = installsIdsEnable;
            IsDevOrHomolog = isDevOrHomolog;
            UpstoreMenuItemConfig = upstoreMenuItemConfig;
        }
    }
}
