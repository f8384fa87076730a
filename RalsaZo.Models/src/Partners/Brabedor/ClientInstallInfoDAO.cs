/*
 * Carries a total value and four separate lists. The installation, migration and certificate
 * entries each hold an InstallID, so entries are matched by that key, not by list position.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class ClientInstallInfoDAO
    {
        public decimal TotalValue { get; set; }
        public List<ClientNFInfo> ClientNFInfoList { get; set; }
        public List<MigrationInfo> MigrationInfoList { get; set; }
        public List<LastCertificateInfo> LastCertificateInfoList { get; set; }
        public List<InstallInfoDAO> InstallInfoList { get; set; }
    }
}
