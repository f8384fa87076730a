/*
 * Loads one page of purchase returns for the configured install through the
 * PurchaseReturnPagedList stored procedure. Item rows from the second result set are then attached
 * to their parent returns in memory by matching PurchaseReturnID.
 */
namespace RalsaZo.DataAccess
{
   using Dapper;
   using RalsaZo.Erp.Interfaces.Logging;
   using RalsaZo.Models.Common;
   using RalsaZo.Models.Purchase;
   using RalsaZo.Utils;
   using System;
   using System.Linq;

   public class PurchaseReturnDataAccess
   {
      private readonly InstallAttributes installAttributes;
      private readonly ILogger logger;

      public PurchaseReturnDataAccess(InstallAttributes installAttributes, ILogger logger)
      {
         this.installAttributes = installAttributes;
         this.logger = logger;
      }

      /// <param name="startDate">Start date of search</param>
      /// <param name="endDate">End date of search</param>
      /// <param name="page">Page of search</param>
      /// <param name="pageSize">Size of page</param>
      public PagedList<PurchaseReturn> GetPagedList(int page = 1, int pageSize = 20, DateTime? startDate = null, DateTime? endDate = null)
      {
         var parameters = new DynamicParameters();
         parameters.Add("installID", this.installAttributes.ClientId);
         parameters.Add("page", page);
         parameters.Add("pageSize", pageSize);

         // startDate is sent as given, but endDate is moved one day later: an endDate at midnight
         // of day D is passed as midnight of day D+1.
         if (startDate != null)
            parameters.Add("startDate", startDate);
         if (endDate != null)
            parameters.Add("endDate", endDate.Value.AddDays(1));

         var result = Database.QueryPagedList<PurchaseReturn, PurchaseReturnItem>(
            commandText: "PurchaseReturnPagedList",
            page: page,
            pageSize: pageSize,
            parameters: parameters,
            logger: logger,
            commandTimeout: 180);

         var pagedList = result.Result1;
         var items = result.Result2;
         // If no item rows came back, PurchaseReturnItems is left untouched. Otherwise each return
         // on the page gets a list, possibly empty, built by scanning every item row once per
         // return.
         if (items.Count > 0)
         {
            pagedList.Items.ForEach(x =>
            {
               x.PurchaseReturnItems = items.Where(i => i.PurchaseReturnID == x.PurchaseReturnID).ToList();
            });
         }

         return pagedList;
      }
   }
}
