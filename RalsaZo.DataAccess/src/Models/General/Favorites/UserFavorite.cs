/*
 * A user's favorite link: label and link, order and home position, with its own ID and the
 * favorite's ID.
 */
namespace RalsaZo.Models.General.Favorites
{
    public class UserFavorite
    {
        public int FavoriteID { get; set; }
        public int HomePosition { get; set; }
        public string Label { get; set; }
        public string Link { get; set; }
        public int Order { get; set; }
        public int UserFavoriteID { get; set; }
    }
}
