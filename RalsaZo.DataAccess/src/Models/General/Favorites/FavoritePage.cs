/*
 * Has no members, so it carries no page data.
 */
namespace RalsaZo.Models.General.Favorites
{
    public class FavoritePage
    {
    }
}
