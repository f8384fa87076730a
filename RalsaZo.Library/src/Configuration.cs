/*
 * Typed reads of string settings: every getter goes through Resolve, which treats a missing or
 * empty value as absent, and then the ToInt32, ToBool and ToUri converters parse the value. An
 * absent value gives the default unless a throw flag is set; a present but unparsable value always
 * throws ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace RalsaZo.Library
{
    /// <summary>
    /// Reads the application settings (appSettings of the .config file). The *FromDictionary forms
    /// read the dictionary the caller hands in (ILogger.AppSettings) and fall back to the
    /// application settings for a key the dictionary lacks.
    /// </summary>
    public static class Configuration
    {
        public static string GetString(string key, string defaultValue = null, bool throwException = false, bool allowNull = true, bool required = false, bool throwIfNotFound = false)
        {
            // Any one of throwException, throwIfNotFound or required, or allowNull false, makes an
            // absent value throw.
            return Resolve(key, ConfigurationManager.AppSettings[key], defaultValue, throwException || throwIfNotFound || required || !allowNull);
        }

        public static string GetString(string key, bool throwException)
        {
            // Short form that has no default value.
            return GetString(key, null, throwException);
        }

        public static string GetStringFromDictionary(Dictionary<string, string> appSettings, string key, string defaultValue = null, bool throwException = false, bool required = false, bool throwIfNotFound = false)
        {
            string value = null;
            // A key present in the dictionary wins even with an empty value, which then resolves
            // to the default without consulting appSettings; a null dictionary reads appSettings
            // only.
            if (appSettings == null || !appSettings.TryGetValue(key, out value))
                value = ConfigurationManager.AppSettings[key];
            // There is no allowNull here, so only the three throw flags can raise.
            return Resolve(key, value, defaultValue, throwException || throwIfNotFound || required);
        }

        public static int GetInt32(string key, int defaultValue = 0, bool throwException = false)
        {
            // The default is applied after GetString returns null, so throwException decides only
            // what happens on absence.
            return ToInt32(key, GetString(key, null, throwException), defaultValue);
        }

        public static int GetInt32FromDictionary(Dictionary<string, string> appSettings, string key, int defaultValue = 0, bool throwException = false)
        {
            return ToInt32(key, GetStringFromDictionary(appSettings, key, null, throwException), defaultValue);
        }

        public static bool GetBool(string key, bool defaultValue = false, bool throwException = false)
        {
            return ToBool(key, GetString(key, null, throwException), defaultValue);
        }

        public static bool GetBoolFromDictionary(Dictionary<string, string> appSettings, string key, bool defaultValue = false, bool throwException = false)
        {
            return ToBool(key, GetStringFromDictionary(appSettings, key, null, throwException), defaultValue);
        }

        public static Uri GetUri(string key, Uri defaultValue = null, bool throwException = false, UriKind uriKind = UriKind.Absolute)
        {
            return ToUri(key, GetString(key, null, throwException), defaultValue, uriKind);
        }

        public static Uri GetUriFromDictionary(Dictionary<string, string> appSettings, string key, Uri defaultValue = null, bool throwException = false, UriKind uriKind = UriKind.Absolute)
        {
            return ToUri(key, GetStringFromDictionary(appSettings, key, null, throwException), defaultValue, uriKind);
        }

        private static string Resolve(string key, string value, string defaultValue, bool throwException)
        {
            // Whitespace-only text is not empty here, so "  " comes back as a value and the typed
            // getters then fail to parse it.
            if (!string.IsNullOrEmpty(value))
                return value;
            if (throwException)
                throw new ConfigurationErrorsException(string.Format("Configuração '{0}' não encontrada.", key));
            // Without a throw flag, absence yields defaultValue, which may be null.
            return defaultValue;
        }

        private static int ToInt32(string key, string value, int defaultValue)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            int result;
            // int.TryParse uses the current culture and allows surrounding whitespace; "12a"
            // throws, while an absent value has already returned the default.
            if (!int.TryParse(value, out result))
                throw new ConfigurationErrorsException(string.Format("Configuração '{0}' inválida: {1}", key, value));
            return result;
        }

        private static bool ToBool(string key, string value, bool defaultValue)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            // 0 and 1 are accepted before bool.TryParse, which takes True or False in any case;
            // "yes" throws.
            if (value == "1")
                return true;
            if (value == "0")
                return false;
            bool result;
            if (!bool.TryParse(value, out result))
                throw new ConfigurationErrorsException(string.Format("Configuração '{0}' inválida: {1}", key, value));
            return result;
        }

        private static Uri ToUri(string key, string value, Uri defaultValue, UriKind uriKind)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            Uri result;
            // With the default UriKind.Absolute, a relative value such as "api/send" throws
            // instead of returning the default.
            if (!Uri.TryCreate(value, uriKind, out result))
                throw new ConfigurationErrorsException(string.Format("Configuração '{0}' inválida: {1}", key, value));
            return result;
        }
    }
}
