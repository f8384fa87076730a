/*
 * Loads one item grid for the current install by calling the ItemGridGet query, which returns
 * grid, size and color results, and attaches the first size and color to the grid.
 */
using Dapper;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Linq;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// Get Item Grids
        /// </summary>
        public ItemGrid ItemGridGet(int itemGridID)
        {
            var param = new DynamicParameters();
            // The install's client ID goes in with the grid ID, so the lookup covers only this
            // install.
            param.Add("installID", installAttributes.ClientId);
            param.Add("itemGridID", itemGridID);
            var result = Database.QueryMultiple<ItemGrid, Size, Color>("ItemGridGet", param, logger, 180);
            var grid = result.Result1.FirstOrDefault();
            // If no grid row comes back, the method returns null and ignores any size or color
            // rows.
            if(grid != null)
            {
                grid.Size = result.Result2.FirstOrDefault();
                grid.Color = result.Result3.FirstOrDefault();
            }
            return grid;
        }
    }
}
