/*
 * Groups a total value with the ClientNFInfo entries for one client install. The class carries the
 * IgnoreAngularGenerator attribute.
 */
using RalsaZo.Models.Common;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor
{
    [IgnoreAngularGenerator]
    public class ClientInstallInfo
    {
        public decimal TotalValue { get; set; }
        public List<ClientNFInfo> ClientNFInfoList { get; set; }

    }
}
