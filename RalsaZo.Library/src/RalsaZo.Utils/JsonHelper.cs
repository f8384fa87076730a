/*
 * Builds Newtonsoft settings from the flags, then either serializes directly or, with
 * tryConvertNumber, goes through a JToken tree to turn numeric strings into numbers. The other
 * members read JSON back, and CloneObject chains Serialize and Deserialize with default options.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace RalsaZo.Utils
{
    /// <summary>
    /// JSON through Newtonsoft.Json, with the options the callers ask for.
    /// </summary>
    public static class JsonHelper
    {
        /// <param name="ignoreNull">leave out properties whose value is null (removeNull says the same)</param>
        /// <param name="ignoreIgnoreAttribute">write also the properties marked [JsonIgnore]</param>
        /// <param name="escapeUnicode">write non-ASCII characters as \uXXXX</param>
        /// <param name="tryConvertNumber">write strings that hold a number as numbers</param>
        /// <param name="serializeDefaultValues">false leaves out properties holding their type's default value</param>
        /// <param name="minifyOutput">false writes indented JSON</param>
        public static string Serialize<T>(T value, bool ignoreNull = false, bool ignoreIgnoreAttribute = false, bool escapeUnicode = false, bool tryConvertNumber = false, bool removeNull = false, bool serializeDefaultValues = true, bool minifyOutput = true)
        {
            // Loop handling Ignore skips a reference back to an object already being written,
            // instead of throwing.
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = ignoreNull || removeNull ? NullValueHandling.Ignore : NullValueHandling.Include,
                StringEscapeHandling = escapeUnicode ? StringEscapeHandling.EscapeNonAscii : StringEscapeHandling.Default,
                DefaultValueHandling = serializeDefaultValues ? DefaultValueHandling.Include : DefaultValueHandling.Ignore,
                Formatting = minifyOutput ? Formatting.None : Formatting.Indented,
            };
            // Only with this flag does the private resolver replace Newtonsoft's default one.
            if (ignoreIgnoreAttribute)
                settings.ContractResolver = new IncludeIgnoredContractResolver();

            if (!tryConvertNumber)
                return JsonConvert.SerializeObject(value, settings);

            JToken token = JToken.FromObject(value, JsonSerializer.Create(settings));
            // $..* selects every descendant. ToList copies the matches first, because Replace
            // changes the tree being walked. Only string values qualify; property names are left
            // alone.
            foreach (var text in token.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                decimal number;
                // Only a sign and a decimal point are allowed: "-3" and "12.50" become numbers,
                // while "1,000", " 5" and "1e3" stay strings. "007" becomes 7.
                if (decimal.TryParse((string)text.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                    text.Replace(new JValue(number));
            }
            return token.ToString(settings.Formatting);
        }

        public static T Deserialize<T>(string json)
        {
            // Blank or whitespace text gives default(T) without calling Newtonsoft: null for
            // classes, 0 for numbers.
            if (string.IsNullOrWhiteSpace(json))
                return default(T);
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static T DeserializeSync<T>(string json)
        {
            return Deserialize<T>(json);
        }

        public static JObject DeserializeToJObject(string json, bool throwException = true)
        {
            try
            {
                // Throws for invalid JSON, and also for a root that isn't an object, such as an
                // array.
                return JObject.Parse(json);
            }
            catch (Exception)
            {
                // When throwException is false, any failure, not just a parse error, becomes null.
                if (throwException)
                    throw;
                return null;
            }
        }

        public static T CloneObject<T>(T value)
        {
            // Uses Serialize's defaults, so [JsonIgnore] members and looping references are lost
            // in the copy.
            return Deserialize<T>(Serialize(value));
        }

        private class IncludeIgnoredContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // Clears the ignore flag on each property the base resolver builds, so
                // [JsonIgnore] members are written.
                property.Ignored = false;
                return property;
            }
        }
    }
}
