/*
 * Maps the "redisRalsaZo" configuration section through System.Configuration, so that
 * RedisConfig.CreateFromConfigSection can pick a connection by its name. The element collection is
 * keyed by each element's name attribute. Every attribute is exposed as a raw string, and parsing
 * numbers is left to the caller.
 */
using System.Configuration;

namespace RalsaZo.Utils
{
    public static partial class RedisHelper
    {
        /// <summary>
        /// Maps the "redisRalsaZo" section: a "redisConfigurations" collection of
        /// "redisConfiguration" elements. Each element has name, enabled, endpoints,
        /// connectTimeoutSeconds and databaseID attributes.
        /// </summary>
        private class RedisConfigurationSection : ConfigurationSection
        {
            [ConfigurationProperty("redisConfigurations")]
            [ConfigurationCollection(typeof(RedisConfigurationSectionItemsCollection), AddItemName = "redisConfiguration")]
            public RedisConfigurationSectionItemsCollection Configurations
            {
                // The framework fills this from the "redisConfigurations" element when the section
                // is read.
                get { return this["redisConfigurations"] as RedisConfigurationSectionItemsCollection; }
            }

            public static RedisConfigurationSection GetConfig()
            {
                // ConfigurationManager returns null when the file lacks the section. A new, empty
                // section is returned instead, so callers never get null.
                return (RedisConfigurationSection)ConfigurationManager.GetSection("redisRalsaZo") ?? new RedisConfigurationSection();
            }
        }

        /// <summary>
        /// Each getter returns the attribute exactly as written, or null when the attribute is
        /// absent.
        /// </summary>
        private class RedisConfigurationSectionItem : ConfigurationElement
        {
            [ConfigurationProperty("name")]
            public string Name
            {
                get { return this["name"] as string; }
            }
            [ConfigurationProperty("enabled")]
            public string Enabled
            {
                get { return this["enabled"] as string; }
            }
            [ConfigurationProperty("endpoints")]
            public string Endpoints
            {
                get { return this["endpoints"] as string; }
            }
            [ConfigurationProperty("connectTimeoutSeconds")]
            public string ConnectTimeoutSeconds
            {
                get { return this["connectTimeoutSeconds"] as string; }
            }
            [ConfigurationProperty("databaseID")]
            public string DatabaseID
            {
                get { return this["databaseID"] as string; }
            }

        }

        private class RedisConfigurationSectionItemsCollection : ConfigurationElementCollection
        {
            /// <summary>
            /// The setter removes any element already at that index and inserts the new one at the
            /// same position.
            /// </summary>
            public RedisConfigurationSectionItem this[int index]
            {
                get
                {
                    return this.BaseGet(index) as RedisConfigurationSectionItem;
                }
                set
                {
                    if (this.BaseGet(index) != null)
                    {
                        this.BaseRemoveAt(index);
                    }
                    this.BaseAdd(index, value);
                }
            }

            /// <summary>
            /// Looks up by the element key, which is Name. The setter removes the element with that
            /// name and then appends the new one at the end, so its position can change.
            /// </summary>
            public RedisConfigurationSectionItem this[string responseString]
            {
                get
                {
                    return (RedisConfigurationSectionItem)BaseGet(responseString);
                }
                set
                {
                    if (BaseGet(responseString) != null)
                    {
                        BaseRemoveAt(BaseIndexOf(BaseGet(responseString)));
                    }
                    BaseAdd(value);
                }
            }

            /// <summary>
            /// The framework calls this for each child element it reads from the file.
            /// </summary>
            protected override ConfigurationElement CreateNewElement()
            {
                return new RedisConfigurationSectionItem();
            }

            /// <summary>
            /// Name is the key that BaseGet(string) and the string indexer match on.
            /// </summary>
            protected override object GetElementKey(ConfigurationElement element)
            {
                return ((RedisConfigurationSectionItem)element).Name;
            }
        }
    }
}
