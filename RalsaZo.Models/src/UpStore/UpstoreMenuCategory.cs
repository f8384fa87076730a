/*
 * UpStore menu category model holding only its numeric id.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpstoreMenuCategory
    {
        public int UpstoreMenuCategoryID { get; set; }
    }
}
