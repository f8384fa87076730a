/*
 * Holds exactly four UserFavorite slots as separate fixed properties, each null until set.
 */
namespace RalsaZo.Models.General.Favorites
{
    public class UserFavorites
    {
        public UserFavorite HomeFavorite1 { get; set; }
        public UserFavorite HomeFavorite2 { get; set; }
        public UserFavorite HomeFavorite3 { get; set; }
        public UserFavorite HomeFavorite4 { get; set; }
    }
}
