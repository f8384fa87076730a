/*
 * Serves Ncm lookups for the business layer, building a new NcmDataAccess per call from the stored
 * install attributes and logger. Both autocomplete paths check Redis first under a key built from
 * the method, top and term. On a miss they query the database, mark every returned Ncm as active
 * and cache the list for 30 minutes. Plain listing and code-list queries bypass the cache.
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
    public class NcmBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public NcmBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Ncm> List()
        {
            return new NcmDataAccess(this.installAttributes, this.logger).List();
        }

        public List<Ncm> Autocomplete(string searchTerm, int top)
        {
            string cacheKey = $"Ncm_Autocomplete_{top}_{searchTerm}";

            // A null from the cache is treated as a miss; anything else is returned as stored,
            // without the active flag being set again.
            List<Ncm> cacheResult = RedisHelper.GetCache<List<Ncm>>(this.logger, cacheKey);
            if (cacheResult != null)
            {
                return cacheResult;
            }

            List<Ncm> resultList = new NcmDataAccess(this.installAttributes, this.logger).Autocomplete(searchTerm, top);
            if (resultList != null)
            {
                foreach (Ncm ncm in resultList)
                {
                    ncm.IsActive = true;
                }
            }

            RedisHelper.SetCache<List<Ncm>>(this.logger, cacheKey, resultList, TimeSpan.FromMinutes(30));

            return resultList;
        }

        public List<Ncm> AutocompleteWithIBPT(string searchTerm, int top)
        {
            // A separate prefix keeps IBPT results from colliding with plain autocomplete entries
            // for the same top and term.
            string cacheKey = $"Ncm_AutocompleteWithIBPT_{top}_{searchTerm}";

            List<Ncm> cacheResult = RedisHelper.GetCache<List<Ncm>>(this.logger, cacheKey);
            if (cacheResult != null)
            {
                // Unlike Autocomplete, cached entries here are re-marked active before being
                // returned.
                foreach (Ncm ncm in cacheResult)
                {
                    ncm.IsActive = true;
                }

                return cacheResult;
            }

            List<Ncm> resultList = new NcmDataAccess(this.installAttributes, this.logger).AutocompleteWithIBPT(searchTerm, top);
            // The null check only skips the flagging; a null list still goes on to SetCache.
            if (resultList != null)
            {
                foreach (Ncm ncm in resultList)
                {
                    ncm.IsActive = true;
                }
            }

            RedisHelper.SetCache<List<Ncm>>(this.logger, cacheKey, resultList, TimeSpan.FromMinutes(30));

            return resultList;
        }

        public List<Ncm> ListByCodeList(List<string> codeList)
        {
            return new NcmDataAccess(this.installAttributes, this.logger).ListByCodeList(codeList);
        }
    }
}
