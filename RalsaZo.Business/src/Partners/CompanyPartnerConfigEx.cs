/*
 * Wraps a CompanyPartnerConfig so its ConfigJson can be used as a typed T, parsed on the first
 * Config read and cached. While an object is cached, ConfigJson is serialized from it, so edits
 * made through Config show up in ConfigJson. Assigning ConfigJson drops the cache, so the next
 * Config read parses the new text.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PagarMe;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    public class CompanyPartnerConfigEx<T> : CompanyPartnerConfig where T : class, new()
    {
        public override string ConfigJson 
        {
            get 
            { 
                if (_config != null)
                {
                    return JsonHelper.Serialize(_config, false);
                }
                
                return base.ConfigJson;
            }
            set
            { 
                base.ConfigJson = value;
                _config = null;
            }
        }
        private T _config;

        /// <summary>
        /// Starts with a new T, so ConfigJson returns the serialized defaults rather than null.
        /// </summary>
        public CompanyPartnerConfigEx()
        {
            this.Config = new T();
        }

        /// <summary>
        /// Copies each base field. ConfigJson goes through the override setter, so Config is parsed
        /// only when it is first read.
        /// </summary>
        public CompanyPartnerConfigEx(CompanyPartnerConfig companyPartnerConfig)
        {
            this.InstallID = companyPartnerConfig.InstallID;
            this.PartnerID = companyPartnerConfig.PartnerID;
            this.PartnerTypeID = companyPartnerConfig.PartnerTypeID;
            this.CredentialJson = companyPartnerConfig.CredentialJson;
            this.Active = companyPartnerConfig.Active;
            this.ConfigJson = companyPartnerConfig.ConfigJson;
        }

        public T Config
        {
            get
            {
                if (_config == null && !string.IsNullOrEmpty(ConfigJson))
                {
                    _config = JsonHelper.Deserialize<T>(ConfigJson);
                }

                return _config;
            }

            set
            {
                _config = value;
            }
        }
    }
}
