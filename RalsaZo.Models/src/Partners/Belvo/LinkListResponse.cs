/*
 * Page of Link items using BasePagedResponse's count, cursors and results.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class LinkListResponse : BasePagedResponse<Link>
    {
    }
}
