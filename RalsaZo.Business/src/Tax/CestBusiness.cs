/*
 * Serves Cest lookups for the business layer. Listing and code-list queries go straight to a fresh
 * CestDataAccess built from the stored install attributes and logger. Autocomplete results are
 * read from Redis first, and on a miss they are loaded from the database and cached for 30
 * minutes.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;

namespace RalsaZo.Business.Tax
{
    public class CestBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CestBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Cest> List()
        {
            return new CestDataAccess(this.installAttributes, this.logger ).List();
        }

        public List<Cest> Autocomplete(string searchTerm, int top)
        {
            // The key includes both top and the term, so top 10 with term "0101" gives
            // Cest_Autocomplete_10_0101, and a call with a different top never reuses that entry.
            string cacheKey = $"Cest_Autocomplete_{top}_{searchTerm}";

            List<Cest> resultList = RedisHelper.GetCache<List<Cest>>(this.logger, cacheKey);
            if (resultList != null)
            {
                return resultList;
            }

            resultList = new CestDataAccess(this.installAttributes, this.logger ).Autocomplete(searchTerm, top);

            RedisHelper.SetCache<List<Cest>>(this.logger, cacheKey, resultList, TimeSpan.FromMinutes(30));

            return resultList;
        }

        public List<Cest> ListByCodeList(List<string> codeList)
        {
            return new CestDataAccess(this.installAttributes, this.logger ).ListByCodeList(codeList);
        }
    }
}
