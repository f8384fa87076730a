/*
 * Holds one installation's NF list with a TotalValue kept beside it; nothing here computes that
 * total from the list.
 */
using RalsaZo.Models.General;
using RalsaZo.Models.Sale;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brabedor
{
    [Common.IgnoreAngularGenerator]
    public class ClientNF
    {
        public int InstallID { get; set; }
        public decimal TotalValue { get; set; }
        public List<ClientNFInfo> NFList { get; set; }
    }
}
