/*
 * Flat installation row with CNPJ and two dates; InstallInfo has these same four fields plus
 * nested migration and certificate data.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class InstallInfoDAO
    {
        public int InstallID { get; set; }
        public string Cnpj { get; set; }
        public DateTime InstallationCreatedDate { get; set; }
        public DateTime LastAccessDate { get; set; }
    }
}
