/*
 * Wraps a list of InstallInfo, each with its migration and certificate data nested inside.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class ClientSimplifiedInstallInfo
    {
        public List<InstallInfo> InstallInfoList { get; set; }
    }
}
