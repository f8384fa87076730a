/*
 * Base class for partner lead flows that keep registration data (name, email, phone) in a
 * per-partner JSON config. GetRegistrationData returns the saved data when a config exists.
 * Otherwise it builds defaults from the company record and the user fetched with Get(1). Save
 * writes the data back under the same partner value, LeadUser, that the reads use.
 */
using RalsaZo.Business.Partners;
using RalsaZo.Business.Person;
using RalsaZo.Business.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.LeadUser;
using RalsaZo.Models.Person;
using RalsaZo.Utils;

namespace RalsaZo.Business.LeadUser
{
    public abstract class LeadUserBusiness
    {
        protected readonly InstallAttributes InstallAttributes;
        protected readonly ILogger Logger;
        protected readonly PartnersEnum LeadUser;

        public LeadUserBusiness(InstallAttributes installAttributes, ILogger logger, PartnersEnum leadUser)
        {
            this.InstallAttributes = installAttributes;
            this.Logger = logger;
            LeadUser = leadUser;
        }

        public RegistrationData GetRegistrationData()
        {
            CompanyPartnerConfig configPartner = new PartnersBusiness(this.InstallAttributes, this.Logger).CompanyPartnerConfigGet(LeadUser);
            // A config with JSON wins even when its RegistrationData is null; in that case null is
            // returned rather than the company defaults.
            if (configPartner?.ConfigJson != null)
            {
                var settings = JsonHelper.Deserialize<RequestCreditConfig>(configPartner.ConfigJson);

                return settings.RegistrationData;
            }
            Company company = new CompanyBusiness(this.InstallAttributes, this.Logger).Get(false);
            User user = new UserBusiness(this.InstallAttributes, this.Logger).Get(1);

            return GetRegistrationData(company, user);
        }

        private RegistrationData GetRegistrationData(Company company, User user)
        {
            return new RegistrationData
            {
                Name = user.Name,
                Email = company.Email,
                PhoneNumber = company.Phone
            };
        }

        public void Save(RegistrationData registrationData)
        {
            // The JSON built here carries only RegistrationData inside a RequestCreditConfig, the
            // same shape GetRegistrationData deserializes.
            var config = JsonHelper.Serialize(new RequestCreditConfig()
            {
                RegistrationData = registrationData
            },false,false,false);

            new PartnersBusiness(this.InstallAttributes, this.Logger).CompanyPartnerConfigSave(this.LeadUser, config, null, true);
        }
    }
}
