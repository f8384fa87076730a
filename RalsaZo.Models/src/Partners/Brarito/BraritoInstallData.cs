/*
 * Holds an InstallID together with the ExternalCompanyCode and ExternalCompanyAcronym tied to it,
 * as plain values.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito
{
    [IgnoreAngularGenerator]
    public class BraritoInstallData
    {
        public int InstallID { get; set; }
        public string ExternalCompanyCode { get; set; }
        public string ExternalCompanyAcronym { get; set; }
    }
}
