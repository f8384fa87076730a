/*
 * Whether a provider flow handles one transaction or several transactions.
 */
namespace RalsaZo.Library.TEF.Models
{
    public enum TEFProviderFlowType
    {
        SingleTransaction,
        MultipleTransactions
    }
}
