/*
 * Reads and writes partner configuration values for one install through stored procedures, each
 * value keyed by the install's client id, a partner and a value type. Every method builds a fresh
 * Dapper parameter set whose first entry is the client id from the injected InstallAttributes, so
 * callers never pass the install themselves. Points and credit lookups share the same Get and List
 * procedures and differ only in which value-type enum is passed. Insert and Update are separate
 * calls, so the caller must decide which one applies to a given key.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Utils;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Partners
{
    public class FidelityProgramDataAccess
    {
        private readonly InstallAttributes _installAttributes;
        private readonly ILogger logger;
        
        public FidelityProgramDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            _installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Dapper sends the enum arguments as their underlying integer values; this call passes
        /// CommandType.StoredProcedure explicitly, unlike the List, Update and Insert calls.
        /// </summary>
        public CompanyPartnerConfigValue TotalPointsGet(PartnersEnum partners, PointsValueTypeEnum valueTypeID)
        {
            var param = new DynamicParameters();
            param.Add("installID", _installAttributes.ClientId);
            param.Add("partnerID", partners);
            param.Add("valueTypeID", valueTypeID);
            return Database.QueryFirstOrDefault<CompanyPartnerConfigValue>("CompanyPartnerConfigValueGet", param, logger, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Filters only by install and partner, so the result holds every value type stored for
        /// that partner.
        /// </summary>
        public List<CompanyPartnerConfigValue> TotalPointsList(PartnersEnum partners)
        {
            var param = new DynamicParameters();
            param.Add("installID", _installAttributes.ClientId);
            param.Add("partnerID", partners);
            return Database.Query<CompanyPartnerConfigValue>("CompanyPartnerConfigValueList", param, logger);
        }

        public void CompanyPartnerConfigValueUpdate(PartnersEnum partners,
            PointsValueTypeEnum valueTypeID, string configValue)
        {
            var param = new DynamicParameters();
            param.Add("installID", _installAttributes.ClientId);
            param.Add("partnerID", partners);
            param.Add("valueTypeID", valueTypeID);
            param.Add("configValue", configValue);
            // The scalar that ExecuteScalar returns is discarded, so this method gives the caller
            // no sign of whether any row was changed.
            Database.ExecuteScalar("CompanyPartnerConfigValueUpdate", param, logger);
        }

        public void CompanyPartnerConfigValueInsert(PartnersEnum partners,
            PointsValueTypeEnum valueTypeID, string configValue)
        {
            var param = new DynamicParameters();
            param.Add("installID", _installAttributes.ClientId);
            param.Add("partnerID", partners);
            param.Add("valueTypeID", valueTypeID);
            param.Add("configValue", configValue);
            // Same parameters as the update, so a caller can use either one for a given install,
            // partner and value type.
            Database.ExecuteScalar("CompanyPartnerConfigValueInsert", param, logger);
        }

        /// <summary>
        /// Runs the same procedure with the same parameters as TotalPointsList, so both return the
        /// same rows for a given partner.
        /// </summary>
        public List<CompanyPartnerConfigValue> TotalCreditsList(PartnersEnum partners)
        {
            var param = new DynamicParameters();
            param.Add("installID", _installAttributes.ClientId);
            param.Add("partnerID", partners);
            return Database.Query<CompanyPartnerConfigValue>("CompanyPartnerConfigValueList", param, logger);
        }
        /// <summary>
        /// Same Get procedure as TotalPointsGet; only the enum type of valueTypeID differs.
        /// </summary>
        public CompanyPartnerConfigValue TotalCreditGet(PartnersEnum partners, CreditValueTypeEnum valueTypeID)
        {
            var param = new DynamicParameters();
            param.Add("installID", _installAttributes.ClientId);
            param.Add("partnerID", partners);
            param.Add("valueTypeID", valueTypeID);
            return Database.QueryFirstOrDefault<CompanyPartnerConfigValue>("CompanyPartnerConfigValueGet", param, logger, CommandType.StoredProcedure);
        }
    }
}
