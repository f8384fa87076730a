/*
 * Gives a typed view of a CompanyPosPartnerConfig, parsing ConfigJson into T on first read and
 * caching the result. Unlike the partner variant, ConfigJson is always the stored text. Assigning
 * Config serializes it at once, and assigning ConfigJson clears the cache.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.PagarMe;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    public class CompanyPosPartnerConfigEx<T> : CompanyPosPartnerConfig
    {
        public override string ConfigJson
        {
            get
            {
                return base.ConfigJson;
            }
            set
            {
                base.ConfigJson = value;
                _config = default(T);
            }
        }
        private T _config;

        public CompanyPosPartnerConfigEx()
        {
         
        }

        public CompanyPosPartnerConfigEx(CompanyPosPartnerConfig companyPosPartnerConfig)
        {
            this.InstallID = companyPosPartnerConfig.InstallID;
            this.PartnerID = companyPosPartnerConfig.PartnerID;
            this.PosID = companyPosPartnerConfig.PosID;
            this.Active = companyPosPartnerConfig.Active;
            this.ConfigJson = companyPosPartnerConfig.ConfigJson;
        }

        /// <summary>
        /// Null when ConfigJson is null or empty and nothing was assigned. The setter writes
        /// ConfigJson through the override, which resets _config. So a read after assignment
        /// deserializes a new instance from the JSON instead of returning the assigned object.
        /// </summary>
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
                this.ConfigJson = JsonHelper.Serialize(value, false);
            }
        }
    }
}
