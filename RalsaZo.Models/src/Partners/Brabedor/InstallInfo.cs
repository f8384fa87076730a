/*
 * One installation with its CNPJ and its creation and last-access dates, plus its migration and
 * last-certificate records nested as objects. Each nested record also carries an InstallID of its
 * own.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class InstallInfo
    {
        public int InstallID { get; set; }
        public string Cnpj { get; set; }
        public DateTime InstallationCreatedDate { get; set; }
        public DateTime LastAccessDate { get; set; }
        public MigrationInfo MigrationInfo { get; set; }
        public LastCertificateInfo LastCertificateInfo { get; set; }
    }
}
