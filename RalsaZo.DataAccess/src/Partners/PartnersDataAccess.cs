/*
 * Wraps stored procedure calls for partner settings at three levels: global partner config,
 * per-install company config and per-POS config, plus event tracking and install lookups by
 * source. Each method builds Dapper DynamicParameters and hands them, with the logger, to the
 * static Database helper. Most calls add installAttributes.ClientId as the install key, so one
 * instance serves one install. The get methods that read two result sets merge them into one
 * object: the first company row, or a new empty one, gets the first PartnerConfig row attached.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.DataAccess.Partners
{
    /// <summary>
    /// Holds no mutable state, so each method is an independent round trip to the database.
    /// </summary>
    public class PartnersDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as the install key by every install-scoped procedure call below.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;


        public PartnersDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Partner

        /// <summary>
        /// Sends only the partner as an int and no install key, so it reads the global partner row;
        /// the result is null when no row comes back.
        /// </summary>
        public PartnerConfig PartnerConfigGet(PartnersEnum partnerID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("PartnerID", (int)partnerID);
            return Database.QuerySingleOrDefault<PartnerConfig>("PartnerConfigGet", param, logger);
        }
        /// <summary>
        /// Returns the row the procedure selects back after saving, and sends PartnerID as it is
        /// stored on the object, without an enum cast.
        /// </summary>
        public PartnerConfig PartnerConfigSave(PartnerConfig partnerConfig)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("PartnerID", partnerConfig.PartnerID);
            param.Add("Name", partnerConfig.Name);
            param.Add("ConfigJson", partnerConfig.ConfigJson);
            return Database.QuerySingleOrDefault<PartnerConfig>("PartnerConfigSave", param, logger);
        }
        /// <summary>
        /// Never returns null: with no company row it returns an empty CompanyPartnerConfig, yet
        /// still attaches the global PartnerConfig from the second result set, which is null only
        /// when that set is empty.
        /// </summary>
        public virtual CompanyPartnerConfig CompanyPartnerConfigGet(PartnersEnum partnerID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PartnerID", (int)partnerID);
            var multi = Database.QueryMultiple<CompanyPartnerConfig, PartnerConfig>("CompanyPartnerConfigGet", param, this.logger);

            CompanyPartnerConfig result = multi.Result1.FirstOrDefault();
            if (result == null)
            {
                result = new CompanyPartnerConfig();
            }
            result.PartnerConfig = multi.Result2.FirstOrDefault();

            return result;
        }


        /// <summary>
        /// Sends no install key, so the match rests on partner and config key alone; the null
        /// handling and merging of the two result sets match CompanyPartnerConfigGet.
        /// </summary>
        public virtual CompanyPartnerConfig CompanyPartnerConfigGetByConfigKey(PartnersEnum partnerID, string configKey)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("PartnerID", (int)partnerID);
            param.Add("ConfigKey", configKey);
            var multi = Database.QueryMultiple<CompanyPartnerConfig, PartnerConfig>("CompanyPartnerConfigGetConfigByKey", param, this.logger);

            CompanyPartnerConfig result = multi.Result1.FirstOrDefault();
            if (result == null)
            {
                result = new CompanyPartnerConfig();
            }
            result.PartnerConfig = multi.Result2.FirstOrDefault();

            return result;
        }

        /// <summary>
        /// The active flag defaults to true, so callers must pass false to save a disabled config.
        /// </summary>
        public virtual void CompanyPartnerConfigSave(PartnersEnum partnerID, string configJson, string credentialJson, bool active = true)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", this.installAttributes.ClientId);
            parameters.Add("PartnerID", (int)partnerID);
            parameters.Add("ConfigJson", configJson);
            parameters.Add("Active", active);
            // A null or empty credentialJson leaves the CredentialJson parameter out entirely,
            // rather than sending an empty value.
            if (!string.IsNullOrEmpty(credentialJson))
            {
                parameters.Add("CredentialJson", credentialJson);
            }
            Database.Execute("CompanyPartnerConfigSave", parameters, this.logger);
        }

        /// <summary>
        /// Sends one key name and its new value for this install and partner, with no JSON parsing
        /// on this side.
        /// </summary>
        public void ChangeConfigJsonSave(PartnersEnum partnerID, string jsonNameKey, string newJsonValue)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PartnerID", (int)partnerID);
            param.Add("NameKey", jsonNameKey);
            param.Add("JsonValue", newJsonValue);
            Database.Execute("ChangeConfigJsonSave", param, this.logger);
        }


        /// <summary>
        /// Name is the enum member's name, so a member named Foo is saved with Name "Foo"; unlike
        /// the object overload, it returns nothing.
        /// </summary>
        public void PartnerConfigSave(PartnersEnum partnerID, string configJson)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("PartnerID", (int)partnerID);
            param.Add("Name", partnerID.ToString());
            param.Add("ConfigJson", configJson);
            Database.Execute("PartnerConfigSave", param, this.logger);
        }
        /// <summary>
        /// Returns whatever integer the procedure yields as a scalar; its meaning is set by the
        /// procedure.
        /// </summary>
        public int CompanyPartnerEnabled(PartnersEnum partnerID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PartnerID", (int)partnerID);
            return Database.ExecuteScalar("CompanyPartnerEnabled", param, this.logger);
        }

        public void CompanyPartnerConfigDelete(PartnersEnum partnerID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PartnerID", (int)partnerID);
            Database.Execute("CompanyPartnerConfigDelete", param, this.logger);
        }

        /// <summary>
        /// When posId is null the PosId parameter is omitted, so the procedure gets only the
        /// install key.
        /// </summary>
        public List<CompanyPartnerConfig> CompanyPartnerConfigList(int? posId = null)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", this.installAttributes.ClientId);
            if (posId.HasValue)
            {
                param.Add("PosId", posId.Value);
            }

            var multi = Database.QueryMultiple<CompanyPartnerConfig, CompanyPosPartnerConfig>("CompanyPartnerConfigList", param, this.logger);
            // If the POS result set is null or empty, the company rows keep whatever
            // CompanyPosPartnerConfigList they were read with; otherwise every row is reassigned.
            if (multi.Result2 != null && multi.Result2.Count > 0)
            {      //configurações de pos para as paraceiras       
                // Groups POS rows by PartnerID: company rows for partners 1 and 2 with POS rows
                // for partners 1, 1 and 2 give partner 1 two entries and partner 2 one, and a
                // partner with no POS rows gets an empty list.
                multi.Result1.ForEach(c => { c.CompanyPosPartnerConfigList = multi.Result2.FindAll(p => p.PartnerID == c.PartnerID); });
            }

            return multi.Result1;
        }

        /// <summary>
        /// Filters by a JSON parameter name and its value within this install; it merges and falls
        /// back to an empty object the same way CompanyPartnerConfigGet does.
        /// </summary>
        public CompanyPartnerConfig CompanyPartnerConfigByJsonParameterGet(PartnersEnum partnerID, string jsonParameter, string partnerConfigValue)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PartnerID", (int)partnerID);
            param.Add("JsonParameter", jsonParameter);
            param.Add("PartnerConfigValue", partnerConfigValue);
            var multi = Database.QueryMultiple<CompanyPartnerConfig, PartnerConfig>("CompanyPartnerConfigByJsonParameterGet", param, this.logger);


            CompanyPartnerConfig result = multi.Result1.FirstOrDefault();

            if (result == null)
            {
                result = new CompanyPartnerConfig();
            }

            result.PartnerConfig = multi.Result2.FirstOrDefault();

            return result;
        }

        /// <summary>
        /// The ids travel as one table-valued parameter of type dbo.PartnerTableType, so the call
        /// is a single round trip whatever the count.
        /// </summary>
        public List<PartnerConfig> PartnerList(List<int> ids)
        {
            DataTable dt = CreatePartnerParameter(ids);
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", this.installAttributes.ClientId);
            p.Add("Partner", Database.GetTableValueParameter(dt, "dbo.PartnerTableType"));
            return Database.Query<PartnerConfig>("PartnerConfigList", p, this.logger);
        }

        /// <summary>
        /// The single int column must line up with the table type's shape; one row is added per id,
        /// so duplicates give duplicate rows and an empty list gives an empty table.
        /// </summary>
        private DataTable CreatePartnerParameter(List<int> ids)
        {
            DataTable t = new DataTable();
            t.Columns.Add("PartnerID", typeof(int));

            foreach (var i in ids)
            {
                t.Rows.Add(i);
            }

            return t;
        }

        /// <summary>
        /// Not scoped by install: it looks up install data from a source and external code pair,
        /// and passes the command type explicitly.
        /// </summary>
        public PartnerInstallData GetInstallDataBySourceExternalCode(int sourceID, string externalCode)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("sourceID", sourceID);
            param.Add("externalCode", externalCode);
            return Database.QueryFirstOrDefault<PartnerInstallData>("InstallDataGetBySorceExternalCode", param, this.logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Same lookup as above but keyed by source and the current install instead of an external
        /// code.
        /// </summary>
        public PartnerInstallData GetInstallDataBySource(int sourceID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("sourceID", sourceID);
            param.Add("InstallID", this.installAttributes.ClientId);
            return Database.QueryFirstOrDefault<PartnerInstallData>("InstallDataGetBySorce", param, this.logger, CommandType.StoredProcedure);
        }

        #endregion

        #region CompanyPosPartnerConfig



        /// <summary>
        /// Antes de chamar essa metodo, chamar CompanyPosPartnerConfigGet para verificar
        /// se o registro existe ou não
        /// </summary>
        public virtual void CompanyPosPartnerConfigSave(PartnersEnum partnerID, int PosID, string configJson, bool active = true)
        {
            // Sends the same five parameters as the object overload below, taken here from
            // separate arguments.
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PosID", PosID);
            param.Add("PartnerID", (int)partnerID);
            param.Add("ConfigJson", configJson);
            param.Add("Active", active);
            Database.Execute("CompanyPosPartnerConfigSave", param, this.logger);

        }


        /// <summary>
        /// Copies PosID, PartnerID, ConfigJson and Active from the object, so its Active value is
        /// saved as set, with no default.
        /// </summary>
        public virtual void CompanyPosPartnerConfigSave(CompanyPosPartnerConfig companyPosPartnerConfig)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", this.installAttributes.ClientId);
            param.Add("PosID", companyPosPartnerConfig.PosID);
            param.Add("PartnerID", (int)companyPosPartnerConfig.PartnerID);
            param.Add("ConfigJson", companyPosPartnerConfig.ConfigJson);
            param.Add("Active", companyPosPartnerConfig.Active);
            Database.Execute("CompanyPosPartnerConfigSave", param, this.logger);

        }

        /// <summary>
        /// Both filters are optional: a missing partner or POS leaves its parameter out, so passing
        /// neither lists every POS config for the install.
        /// </summary>
        public List<CompanyPosPartnerConfig> CompanyPosPartnerConfigList(PartnersEnum? partnerID, int? posID = null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("InstallID", this.installAttributes.ClientId);

            if (posID.HasValue)
            {
                param.Add("PosID", posID.Value);
            }
            if (partnerID.HasValue)
            {
                param.Add("partnerID", (int)partnerID.Value);
            }


            return Database.Query<CompanyPosPartnerConfig>("CompanyPosPartnerConfigList", param, this.logger);

        }

        /// <summary>
        /// Reuses the list procedure with both filters and returns the first row, or null when none
        /// match; the enum is added without a cast, and Dapper sends it as its integer value.
        /// </summary>
        public CompanyPosPartnerConfig CompanyPosPartnerConfigGet(PartnersEnum partnerID, int posID)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("InstallID", this.installAttributes.ClientId);
            param.Add("PosID", posID);
            param.Add("partnerID", partnerID);

            return Database.Query<CompanyPosPartnerConfig>("CompanyPosPartnerConfigList", param, this.logger).FirstOrDefault();

        }
        #endregion

        #region PartnerEventTracking

        /// <summary>
        /// Writes one event record for this install, partner and event type, and returns nothing.
        /// </summary>
        public void PartnerEventTrackingAdd(PartnersEnum partnerID, int eventTypeID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("InstallID", this.installAttributes.ClientId);
            param.Add("PartnerID", (int)partnerID);
            param.Add("EventTypeID", eventTypeID);

            Database.Execute("PartnerEventTrackingAdd", param, this.logger);

        }

        #endregion
    }
}
