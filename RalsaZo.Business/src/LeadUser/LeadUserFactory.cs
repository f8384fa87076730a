/*
 * Maps a partner enum value to its concrete LeadUserBusiness subclass and passes the value on, so
 * the instance reads and saves its own partner config. Any value other than QueroCredito or
 * FreeTrial throws NotImplementedException.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using System;

namespace RalsaZo.Business.LeadUser
{
    public class LeadUserFactory
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public LeadUserFactory(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public LeadUserBusiness CreateLead(PartnersEnum leadEnum)
        {
            switch (leadEnum)
            {
                case PartnersEnum.QueroCredito:
                    return new Partners.QueroCreditoBusiness(installAttributes, logger, leadEnum);
                case PartnersEnum.FreeTrial:
                    return new Partners.FreeTrialBusiness(installAttributes, logger, leadEnum);
                // A new lead partner needs its own case above; without one, callers get this
                // exception.
                default:
                    throw new NotImplementedException("Não é uma classe valida!");
            }
        }
    }
}
