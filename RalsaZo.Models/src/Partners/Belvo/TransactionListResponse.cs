/*
 * Page of Transaction items using BasePagedResponse's count, cursors and results.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class TransactionListResponse: BasePagedResponse<Transaction>
    {
    }
}
