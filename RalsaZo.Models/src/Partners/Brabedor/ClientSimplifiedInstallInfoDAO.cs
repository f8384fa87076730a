/*
 * Unjoined counterpart of ClientSimplifiedInstallInfo: installations, migrations and certificates
 * sit in three lists, and each row's InstallID lets them be combined into InstallInfo objects.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public  class ClientSimplifiedInstallInfoDAO
    {
        public List<MigrationInfo> MigrationInfoList { get; set; }
        public List<LastCertificateInfo> LastCertificateInfoList { get; set; }
        public List<InstallInfoDAO> InstallInfoList { get; set; }
    }
}
