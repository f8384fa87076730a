/*
 * Provides lookup, listing and write access to size records for the current install through stored
 * procedures. List keeps the whole size list in a Redis cache for an hour, under a key built from
 * the client ID. Insert, Update and Delete each remove that key before running their procedure, so
 * the next List call rereads the database. Get does not use the cache and always queries directly.
 */
using Dapper;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RalsaZo.DataAccess.Catalog
{
    public class SizeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;


        public SizeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #region Select
        /// <summary>
        /// Obtiene un registro basado en una clave primaria.
        /// </summary>
        /// <param name="sizeID">Identificador único del registro.</param>
        /// <returns>El registro que corresponde a la clave solicitada o null si no existe.</returns>
        public Size Get(int sizeID)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            // The ID goes through Database.ForeignKeyValue here, whereas Update and Delete pass
            // the raw ID.
            sqlParameters.Add("sizeID", Database.ForeignKeyValue(sizeID));

            return Database.QuerySingleOrDefault<Size>("SizeGet", sqlParameters, this.logger);
        }

        /// <summary>
        /// Obtiene un listado de todos los registros.
        /// </summary>
        /// <returns>Listado con todos los registros.</returns>
        public List<Size> List()
        {
            // The key is per install: client 42 gives dbcache-sizelist-42. The three write methods
            // rebuild the same string, so a change to this format must be made in all four places.
            var cacheKey = $"dbcache-sizelist-{installAttributes.ClientId.ToString()}";

	    List<Size> value = RedisHelper.GetCache<List<Size>>(logger, cacheKey);
            // Only a null result counts as a miss; a cached empty list is non-null and is returned
            // without querying.
            if (value != null)
            {
                return value;
            }
           
	
	    DynamicParameters sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            value = Database.Query<Size>("SizeList", sqlParameters, logger);
            // Caches the full result for 60 minutes, so database changes made without deleting
            // this key are not seen by List until the entry expires.
            Utils.RedisHelper.SetCache<List<Size>>(logger, cacheKey, value, TimeSpan.FromMinutes(60));

            return value;
        }

       
        #endregion

        #region Insert
        public void Insert(Size Size)
        {
            var cacheKey = $"dbcache-sizelist-{installAttributes.ClientId.ToString()}";
            Utils.RedisHelper.DeleteCache(logger, cacheKey);

            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("name", Size.Name);

            // The scalar returned by SizeInsert is written back into Size.SizeID, so the caller's
            // object carries the new key after the call.
            Size.SizeID = Database.ExecuteScalar("SizeInsert", sqlParameters, logger);
        }

        
        #endregion

        #region Update

        public void Update(Size Size)
        {
            var cacheKey = $"dbcache-sizelist-{installAttributes.ClientId.ToString()}";
            Utils.RedisHelper.DeleteCache(logger, cacheKey);

            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("name", Size.Name);
            sqlParameters.Add("SizeID", Size.SizeID);


            Database.Execute("SizeUpdate", sqlParameters, logger, 180);
        }
        #endregion

        #region Delete
        public void Delete(int SizeID)
        {
            var cacheKey = $"dbcache-sizelist-{installAttributes.ClientId.ToString()}";
            Utils.RedisHelper.DeleteCache(logger, cacheKey);

            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("SizeID", SizeID);

            Database.Execute("SizeDelete", sqlParameters, logger, 180);
        }
        #endregion


    }
}
