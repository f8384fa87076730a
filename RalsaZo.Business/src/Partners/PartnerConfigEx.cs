/*
 * Gives a PartnerConfig a typed view of its JSON configuration by keeping a cached T object
 * alongside the base JSON string. ConfigJson returns the serialized cache when one exists and
 * otherwise the base text. Setting the JSON clears the cache. The copying constructor brings in an
 * existing PartnerConfig's identity fields and JSON.
 */
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.OpenFacil;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    public class PartnerConfigEx<T> : PartnerConfig where T : class
    {
        private T _config;

        public override string ConfigJson
        {
            get
            {
                // When a typed object is cached, the JSON is rebuilt from it on each read instead
                // of using the stored text.
                if (_config != null)
                    return JsonHelper.Serialize(_config);

                return base.ConfigJson;
            }

            // Clearing the cache here makes the next Config read deserialize the new text.
            set
            {
                base.ConfigJson = value;
                _config = null;
            }
        }

        new public T Config
        {
            get
            {
                if (_config == null || !string.IsNullOrEmpty(ConfigJson))
                    _config = JsonHelper.Deserialize<T>(ConfigJson);
                return _config;
            }
            // The ConfigJson setter clears _config. After this assignment the value survives only
            // as JSON, and the next read deserializes a new instance.
            set
            {
                _config = value;
                ConfigJson = JsonHelper.Serialize(value);
            }
        }

        public PartnerConfigEx()
        {

        }
        /// <summary>
        /// ConfigJson goes through the overriding setter, so the copy starts with no cached object.
        /// </summary>
        public PartnerConfigEx(PartnerConfig partnerConfig)
        {
            this.PartnerID = partnerConfig.PartnerID;
            this.PartnerTypeID = partnerConfig.PartnerTypeID;
            this.Name = partnerConfig.Name;
            this.ConfigJson = partnerConfig.ConfigJson;
        }
    }
}
