/*
 * Reads and writes a user's favorites, always scoped to the install from InstallAttributes.
 * UserFavoritesGet folds the procedure's list into four fixed home slots. Update and Insert each
 * write first and then call UserFavoriteGet, so the caller gets the row as stored.
 * UserFavoriteListInsert instead sends a whole list in one call as a table-valued parameter built
 * by CreateUserFavoritesParameter.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General.Favorites;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    public class FavoritesDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FavoritesDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Fills HomeFavorite1 to HomeFavorite4 from the first four rows, in the order the
        /// procedure returns them. Extra rows are ignored.
        /// </summary>
        public UserFavorites UserFavoritesGet(int userID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("userID", userID);

            var userFavorites = Database.Query<UserFavorite>("UserFavoriteList", parameters, this.logger);
            var uf = new UserFavorites();
            // The loop stops as soon as the list runs out. With 2 rows, i=1 sets HomeFavorite1
            // from row 0 and i=2 sets HomeFavorite2 from row 1. At i=3, Count 2 < 3, so the loop
            // breaks and slots 3 and 4 stay unset. An empty list returns a UserFavorites with no
            // slot set.
            for (int i = 1; i <= 4; i++)
            {
                if (userFavorites.Count < i)
                {
                    break;
                }
                switch (i)
                {
                    case 1:
                        uf.HomeFavorite1 = userFavorites[i - 1];
                        break;
                    case 2:
                        uf.HomeFavorite2 = userFavorites[i - 1];
                        break;
                    case 3:
                        uf.HomeFavorite3 = userFavorites[i - 1];
                        break;
                    case 4:
                        uf.HomeFavorite4 = userFavorites[i - 1];
                        break;
                }
            }
            return uf;
        }

        public UserFavorite UserFavoriteGet(int userID, int userFavoriteID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("userID", userID);
            parameters.Add("userFavoriteID", userFavoriteID);

            var userFavorites = Database.QueryFirstOrDefault<UserFavorite>("UserFavoriteGet", parameters, this.logger, CommandType.StoredProcedure);
            return userFavorites;
        }

        /// <summary>
        /// Sends the full set of editable fields keyed by UserFavoriteID. It then re-reads that
        /// row, so the return value reflects the database, not the object passed in.
        /// </summary>
        public UserFavorite UserFavoriteUpdate(int userID, UserFavorite userFavorite)
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("UserID", userID);
            parameters.Add("UserFavoriteID", userFavorite.UserFavoriteID);
            parameters.Add("FavoriteID", userFavorite.FavoriteID);
            parameters.Add("Order", userFavorite.Order);
            parameters.Add("HomePosition", userFavorite.HomePosition);
            parameters.Add("Label", userFavorite.Label);
            parameters.Add("Link", userFavorite.Link);

            Database.Execute("UserFavoriteUpdate", parameters, this.logger, 180);

            return UserFavoriteGet(userID, userFavorite.UserFavoriteID);
        }

        /// <summary>
        /// No UserFavoriteID is sent. The new ID comes back as the procedure's scalar result.
        /// </summary>
        public UserFavorite UserFavoriteInsert(int userID, UserFavorite userFavorite)
        {
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("userID", userID);
            parameters.Add("FavoriteID", userFavorite.FavoriteID);
            parameters.Add("Order", userFavorite.Order);
            parameters.Add("HomePosition", userFavorite.HomePosition);
            parameters.Add("Label", userFavorite.Label);
            parameters.Add("Link", userFavorite.Link);

            // This mutates the caller's userFavorite, so the caller's object carries the new ID
            // after the call.
            userFavorite.UserFavoriteID = Database.ExecuteScalar("UserFavoriteInsert", parameters, this.logger);

            // The result comes from a fresh read by the new ID.
            return UserFavoriteGet(userID, userFavorite.UserFavoriteID);
        }

        /// <summary>
        /// Inserts all favorites in one procedure call. A null or empty list still sends a table
        /// with the right columns and no rows.
        /// </summary>
        public void UserFavoriteListInsert(int userID, List<UserFavorite> userFavoriteList)
        {
            var userFavoritesParameter = CreateUserFavoritesParameter(userFavoriteList);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("userID", userID);
            // The table is sent as the database type dbo.UserFavoriteTableType, so its columns
            // must match that type.
            parameters.Add("UserFavoriteList", Database.GetTableValueParameter(userFavoritesParameter, "dbo.UserFavoriteTableType"));

            Database.ExecuteScalar("UserFavoritesInsert", parameters, this.logger);
        }

        /// <summary>
        /// Builds the rows for the table-valued parameter. Column order is FavoriteID, Order,
        /// HomePosition, Label, Link.
        /// </summary>
        private DataTable CreateUserFavoritesParameter(List<UserFavorite> userFavoriteList)
        {
            var tb = new DataTable();
            tb.Columns.Add("FavoriteID", typeof(int));
            tb.Columns.Add("Order", typeof(int));
            tb.Columns.Add("HomePosition", typeof(int));
            tb.Columns.Add("Label", typeof(string));
            tb.Columns.Add("Link", typeof(string));
            if (userFavoriteList == null || userFavoriteList.Count == 0)
            {
                return tb;
            }
            // Rows.Add is positional, so its arguments must keep the same order as the columns
            // added above.
            userFavoriteList.ForEach(i => tb.Rows.Add(i.FavoriteID, i.Order, i.HomePosition, i.Label, i.Link));
            return tb;
        }

        /// <summary>
        /// Returns the procedure's rows as-is for this install and user.
        /// </summary>
        public List<FavoritePage> FavoritePageList(int userID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("userID", userID);

            var favoritesPages = Database.Query<FavoritePage>("UserFavoritePageList", parameters, this.logger);
            return favoritesPages;
        }

    }
}
