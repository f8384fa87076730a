/*
 * Carries only an InstallID integer, which is zero when unset.
 */
namespace RalsaZo.Models.RalsaZoMain
{
    public class LegacyInstallKeys
    {
        public int InstallID { get; set; }
    }
}
