/*
 * Point-of-sale data access scoped to one install. POS listing and lookup are handed to the
 * configuration data access. Existence checks and bar tab deletion call stored procedures with the
 * install's client ID. Three reference lists are read through a Redis cache before the database.
 * Each method builds its own parameters, so calls need no particular order.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using Dapper;

namespace RalsaZo.DataAccess.Pos
{
	public class PosDataAccess
	{
		private readonly InstallAttributes installAttributes;
		private readonly ILogger logger;

		public PosDataAccess(InstallAttributes installAttributes, ILogger logger)
		{
			this.installAttributes = installAttributes;
			this.logger = logger;
		}

		public List<Models.Pos.Pos> List()
		{
			// A new configuration data access is built on each call from the same install
			// attributes and logger, so both classes work against the same install.
			var db = new Configuration.PosConfigurationDataAccess(installAttributes, logger);
			return db.List();
		}

		public Models.Pos.Pos Get(int posID)
		{
			var db = new Configuration.PosConfigurationDataAccess(installAttributes, logger);
			return db.Get(posID);
		}

		public int PosCheckExistsByID(int posID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("posID", posID);
			// The stored procedure's scalar result is returned unchanged; this method does not
			// interpret it.
			return Database.ExecuteScalar("PosCheckExistsByID", parameters, logger);
		}

		public void PosBartabDelete(int bartabID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("installID", installAttributes.ClientId);
			parameters.Add("bartabID", bartabID);
			// Unlike the existence check, this call passes an extra argument of 180 to Execute.
			Database.Execute("PosBartabDelete", parameters, logger, 180);
		}

		public List<Ncm> PosNcmList()
		{
			// The key holds no install ID and no installID parameter is sent, so one cached list
			// serves every install.
			const string cache_key = "dbcache-posncmlist";
			var cache_data = RedisHelper.GetCache<List<Ncm>>(logger, cache_key);
			// Only a null result counts as a miss. On a miss the list is queried and stored for
			// seven days, so table changes may not show until the entry expires.
			if (cache_data != null)
				return cache_data;

			var parameters = new DynamicParameters();
			cache_data = Database.Query<Ncm>("PosNcmList", parameters, logger);
			RedisHelper.SetCache(logger, cache_key, cache_data, TimeSpan.FromDays(7));
			return cache_data;
		}

		public List<TaxItemType> PosItemTypeList()
		{
			const string cache_key = "dbcache-positemtypelist";
			var cache_data = RedisHelper.GetCache<List<TaxItemType>>(logger, cache_key);
			if (cache_data != null)
				return cache_data;

			var parameters = new DynamicParameters();
			cache_data = Database.Query<TaxItemType>("PosItemTypeList", parameters, logger);
			RedisHelper.SetCache(logger, cache_key, cache_data, TimeSpan.FromDays(7));
			return cache_data;
		}

		public List<Cest> PosCestList()
		{
			const string cache_key = "dbcache-poscestlist";
			var cache_data = RedisHelper.GetCache<List<Cest>>(logger, cache_key);
			if (cache_data != null)
				return cache_data;

			var parameters = new DynamicParameters();
			cache_data = Database.Query<Cest>("PosCestList", parameters, logger);
			RedisHelper.SetCache(logger, cache_key, cache_data, TimeSpan.FromDays(7));
			return cache_data;
		}
	}
}
