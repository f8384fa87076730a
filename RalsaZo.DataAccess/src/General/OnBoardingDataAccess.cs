/*
 * Stores and reads the onboarding progress and the chosen feature groups of the current install
 * through stored procedures called via the shared Database helper. Every call is keyed by the
 * install's ClientId as InstallID. The two step methods also pass the OnBoardingHome attribute
 * type, so reading and updating the step address the same attribute. The constructor keeps the
 * install attributes and logger, and no other state is held between calls.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    public class OnBoardingDataAccess
    {
        private readonly ILogger logger;
        private readonly InstallAttributes installAttributes;

        public OnBoardingDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The scalar the procedure returns is passed back unchanged as the current step number.
        /// </summary>
        public int OnBoardingGetCurrentStep()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            dynamicParameters.Add("AttributeTypeID", (int)AttributeTypeEnum.OnBoardingHome);

            return Database.ExecuteScalar("OnBoardingGetCurrentStep", dynamicParameters, logger);
        }

        public void OnBoardingUpdateStep(int currentStep)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            dynamicParameters.Add("CurrentStep", currentStep);
            dynamicParameters.Add("AttributeTypeID",(int)AttributeTypeEnum.OnBoardingHome);

            Database.Execute("OnBoardingUpdateStep", dynamicParameters, logger);
        }

        /// <summary>
        /// Copies each of the nine flags of featureGroupOption into a procedure parameter of
        /// matching name. The product and service flags are sent as NFProduct and NFService.
        /// </summary>
        public void FeatureGroupInsert(FeatureGroupOption featureGroupOption)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            dynamicParameters.Add("NFProduct", featureGroupOption.NfProduct);
            dynamicParameters.Add("NFService", featureGroupOption.NfService);
            dynamicParameters.Add("InvoiceOther", featureGroupOption.InvoiceOther);
            dynamicParameters.Add("Pos", featureGroupOption.Pos);
            dynamicParameters.Add("SaleOrder", featureGroupOption.SaleOrder);
            dynamicParameters.Add("Ecommerce", featureGroupOption.Ecommerce);
            dynamicParameters.Add("Banking", featureGroupOption.Banking);
            dynamicParameters.Add("CashFlow", featureGroupOption.CashFlow);
            dynamicParameters.Add("StockControl", featureGroupOption.StockControl);

            Database.Execute("FeatureGroupOptionInsert", dynamicParameters, logger);
        }

        /// <summary>
        /// Returns the procedure's scalar result unchanged, leaving its meaning to the caller.
        /// </summary>
        public int FeatureGroupCheckExists()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("InstallID", installAttributes.ClientId);
            return Database.ExecuteScalar("FeatureGroupCheckExists", dynamicParameters, logger);
        }
    }
}
