/*
 * Reads and changes the summary settings of one install. Every command sends
 * installAttributes.ClientId as the install key, so an instance always acts on the install
 * described by the attributes it was built with. The two reads and the Update methods use the
 * default database. The consultant calls target the Extranet database, and IsExtranetDbConfigured
 * lets callers check that database's connection string before using them.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Transactions;

namespace RalsaZo.DataAccess
{
    public class InstallSummaryInfoDataAccess
    {
        /// <summary>
        /// ClientId is read from this object on every call rather than copied at construction.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InstallSummaryInfoDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// This returns the summary row from "InstallSummaryGet" through the helper's
        /// single-or-default query, keyed by the current install.
        /// </summary>
        public InstallSummaryInfo Get()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            return Database.QuerySingleOrDefault<InstallSummaryInfo>("InstallSummaryGet", dynamicParameters, logger);
        }

        /// <summary>
        /// It uses the same key as Get but a different command and result type. It reads the
        /// install's basic data rather than its summary.
        /// </summary>
        public InstallBasicData BasicDataGet()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            return Database.QuerySingleOrDefault<InstallBasicData>("InstallBasicDataGet", dynamicParameters, logger);
        }

        /// <summary>
        /// Each Update method follows one shape: the install key plus one named value, sent to a
        /// command of its own. Changing several settings therefore means several separate Execute
        /// calls made one after another.
        /// </summary>
        public void UpdateSellProducts(bool SellProducts)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("SellProducts", SellProducts);
            Database.Execute("InstallSummaryUpdateSellProducts", dynamicParameters, logger, 180);
        }

        public void UpdateSellServices(bool SellServices)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("SellServices", SellServices);
            Database.Execute("InstallSummaryUpdateSellServices", dynamicParameters, logger, 180);
        }

        public void UpdateUseSaleOrder(bool UseSaleOrder)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("UseSaleOrder", UseSaleOrder);
            Database.Execute("InstallSummaryUpdateUseSaleOrder", dynamicParameters, logger, 180);
        }

        public void UpdateUseEcommerce(bool UseEcommerce)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("UseEcommerce", UseEcommerce);
            Database.Execute("InstallSummaryUpdateUseEcommerce", dynamicParameters, logger, 180);
        }

        public void UpdateUsePos(bool UsePos)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("UsePos", UsePos);
            Database.Execute("InstallSummaryUpdateUsePos", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// UseNfe, UseNfce and UseNfse are three distinct flags, each written by its own command.
        /// Setting one leaves the other two as they are.
        /// </summary>
        public void UpdateUseNfe(bool UseNfe)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("UseNfe", UseNfe);
            Database.Execute("InstallSummaryUpdateUseNfe", dynamicParameters, logger, 180);
        }

        public void UpdateUseNfce(bool UseNfce)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("UseNfce", UseNfce);
            Database.Execute("InstallSummaryUpdateUseNfce", dynamicParameters, logger, 180);
        }

        public void UpdateUseNfse(bool UseNfse)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("UseNfse", UseNfse);
            Database.Execute("InstallSummaryUpdateUseNfse", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// segmentID is passed on unchecked, so any int reaches the command.
        /// </summary>
        public void UpdateSegment(int segmentID)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("segmentID", segmentID);
            Database.Execute("InstallSummaryUpdateSegment", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// This returns true only when the Extranet connection string comes back non-null and
        /// non-empty. GetConsultant and ConsultantDisable both depend on that database.
        /// </summary>
        public bool IsExtranetDbConfigured()
        {
            return !string.IsNullOrEmpty(Database.GetConnectionString(DatabaseEnum.Extranet, logger, false));
        }


        /// <summary>
        /// This reads from Extranet rather than the default database and names the key parameter
        /// "InstallID".
        /// </summary>
        public Models.Configuration.Consultant GetConsultant()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            return Database.QuerySingleOrDefault<Models.Configuration.Consultant>(DatabaseEnum.Extranet, "ConsultantGet", dynamicParameters, logger, 180);
        }

        /// <summary>
        /// This runs "ConsultantDisable" on Extranet through the single-row query call. Any row the
        /// command returns is ignored.
        /// </summary>
        public void ConsultantDisable()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            Database.QuerySingleOrDefault<Models.Configuration.Consultant>(DatabaseEnum.Extranet, "ConsultantDisable", dynamicParameters, logger, 180);
        }

    }
}
