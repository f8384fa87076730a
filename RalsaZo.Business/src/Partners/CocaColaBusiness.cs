/*
 * Stores one partner's account settings as JSON in the company partner configuration, leaving
 * storage to PartnersBusiness under a fixed PartnersEnum value. GetAccount turns the saved JSON
 * back into an account object, and the save method stamps an acceptance time before writing it.
 */
using System;
using RalsaZo.Models.Common;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.CocaCola;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    public class CocaColaBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        private readonly PartnersDataAccess partnersDataAccess;

        public CocaColaBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);

        }

        /// <summary>
        /// Returns null when no configuration exists for this partner; otherwise the stored
        /// ConfigJson is deserialized as it is.
        /// </summary>
        public CocaColaAccount GetAccount()
        {
            CocaColaAccount account = null;
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.CocaCola);

            if (config != null)
            {
                account = JsonHelper.Deserialize<CocaColaAccount>(config.ConfigJson);
            }

            return account;
        }

        public bool CocaColaConfigClientAccountSave(CocaColaAccount account)
        {
            // Overwrites any DateAccept the caller set with the server's local time, so each save
            // records a new acceptance moment.
            account.DateAccept = DateTime.Now;
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.CocaCola,
                                                        JsonHelper.Serialize(account, false, false, false));
            return true;
        }
    }
}
