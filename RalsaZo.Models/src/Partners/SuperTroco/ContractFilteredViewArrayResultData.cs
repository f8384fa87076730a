/*
 * Success flag with a list of contract views. The list starts empty rather than null.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco
{
    public class ContractFilteredViewArrayResultData
    {
        public bool success { get; set; }

        public List<ContractFilteredView> data { get; set; } = new List<ContractFilteredView>();
    }
}
