/*
 * Success flag with a single contract view, which is null until set.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class ContractFilteredViewResultData
    {
        public ContractFilteredView data { get; set; }

        public bool success { get; set; }
    }
}
