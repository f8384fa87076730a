/*
 * Install-level partner data: install ID, external company code and acronym, and a default state
 * string; the class carries the IgnoreAngularGenerator attribute.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners
{
    [IgnoreAngularGenerator]
    public class PartnerInstallData
    {
        public int InstallID { get; set; }
        public string ExternalCompanyCode { get; set; }
        public string ExternalCompanyAcronym { get; set; }
        public string DefaultFatState { get; set; }
    }
}
