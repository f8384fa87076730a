/*
 * Loads one page of POS returns for the configured install through the PosReturnPagedList stored
 * procedure. The procedure yields two result sets, returns and their items, which are joined in
 * memory by PosReturnID.
 */
namespace RalsaZo.DataAccess
{
   using Dapper;
   using RalsaZo.Erp.Interfaces.Logging;
   using RalsaZo.Models.Common;
   using RalsaZo.Models.Pos;
   using RalsaZo.Utils;
   using System;
   using System.Linq;

   public class PosReturnDataAccess
   {
      private readonly InstallAttributes installAttributes;
      private readonly ILogger logger;

      public PosReturnDataAccess(InstallAttributes installAttributes, ILogger logger)
      {
         this.installAttributes = installAttributes;
         this.logger = logger;
      }

      /// <param name="startDate">Start date of search</param>
      /// <param name="endDate">End date of search</param>
      /// <param name="page">Page of search</param>
      /// <param name="pageSize">Size of page</param>
      public PagedList<PosReturn> GetPagedList(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
      {
         // installID always comes from the injected InstallAttributes, not from the caller; page
         // and pageSize go to the procedure and also to QueryPagedList.
         var parameters = new DynamicParameters();
         parameters.Add("installID", this.installAttributes.ClientId);
         parameters.Add("page", page);
         parameters.Add("pageSize", pageSize);

         // A date bound is added only when supplied, so a null bound is left out of the call
         // entirely.
         if (startDate.HasValue)
            parameters.Add("startDate", startDate.Value);
         if (endDate.HasValue)
            parameters.Add("endDate", endDate.Value);

         var result = Database.QueryPagedList<PosReturn, PosReturnItem>(
            commandText: "PosReturnPagedList",
            page: page,
            pageSize: pageSize,
            parameters: parameters,
            logger: logger,
            commandTimeout: 180);

         var pagedList = result.Result1;
         var items = result.Result2;
         // With no item rows, PosReturnItems is left as the model set it. Otherwise every return
         // gets a list, which is empty when nothing matches.
         if (items.Count > 0)
         {
            pagedList.Items.ForEach(x =>
            {
               x.PosReturnItems = items.Where(i => i.PosReturnID == x.PosReturnID).ToList();
            });
         }

         return pagedList;
      }
   }
}
