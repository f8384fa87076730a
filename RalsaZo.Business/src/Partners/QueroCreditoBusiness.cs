/*
 * Declares a partner business type with no behavior of its own; everything comes from the base
 * lead-user class.
 */
using RalsaZo.Business.LeadUser;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;

namespace RalsaZo.Business.Partners
{
    public class QueroCreditoBusiness : LeadUserBusiness
    {
        /// <summary>
        /// Passes all three arguments straight to the base constructor, with no checks or extra
        /// setup here.
        /// </summary>
        public QueroCreditoBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum leadUser) 
            : base(installAttributes, logger, leadUser)
        {                    
        }
    }
}
