namespace RalsaZo.Extensions
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;
    using System.Collections.Generic;
    using System.Data;
    using System.Text.RegularExpressions;

    public static class JSONExtensions
    {
        /// <summary>
        /// Converta o objeto ou class para o formato de JSON para metodos do serviço Web
        /// </summary>
        /// <typeparam name="T">Tipo da classe</typeparam>
        /// <param name="input">Instancia da classe</param>
        /// <param name="propertiesToLower">True para converter todas as propriedades em minusculo</param>
        /// <returns>String JSON</returns>
        public static string ToJSON<T>(this T input, bool propertiesToLower = false)
        {
            // Settings are built fresh per call, so the lowercase resolver never leaks into other
            // calls.
            JsonSerializerSettings serializationSettings = new JsonSerializerSettings();
            // Dates leave as month-day-year with no time; a round trip through this method drops
            // the time of day.
            serializationSettings.Converters.Add(new IsoDateTimeConverter { DateTimeFormat = "MM-dd-yyyy" });

            if (propertiesToLower)
            {
                serializationSettings.ContractResolver = new LowercaseContractResolver();
            }

            // Wraps the payload in a "d" envelope with a quoted key, so the result is valid JSON
            // for standard parsers.
            return "{ \"d\": " + JsonConvert.SerializeObject(input, Formatting.None, serializationSettings) + "}";
        }

        /// <summary>
        /// Converta o objeto ou class para o formato de JSON
        /// </summary>
        /// <typeparam name="T">Tipo da classe</typeparam>
        /// <param name="input">Instancia da classe</param>
        /// <returns>String JSON</returns>
        public static string ConvertToJSON<T>(this T input)
        {
            return JsonConvert.SerializeObject(input, Formatting.None, new IsoDateTimeConverter { DateTimeFormat = "MM-dd-yyyy" });
        }

        /// <summary>
        /// Converta o objeto ou class para o formato de JSON com informção de data
        /// </summary>
        /// <typeparam name="T">Tipo da classe</typeparam>
        /// <param name="input">Instancia da classe</param>
        /// <returns>String JSON</returns>
        public static string ToJSONDateTime<T>(this T input)
        {
            // Unlike ToJSON, the "d" key is unquoted here; JSON2Class and the other readers accept
            // it because they strip "{ d:" text forms.
            return "{ d: " + JsonConvert.SerializeObject(input, Formatting.None, new IsoDateTimeConverter { DateTimeFormat = "MM-dd-yyyy HH:mm:ss" }) + "}";
        }

        /// <summary>
        /// Converta a string JSON no formato de Lista
        /// </summary>
        /// <typeparam name="T">Tipo da classe</typeparam>
        /// <param name="input">Texto JSON</param>
        /// <returns>Instancia da classe</returns>
        public static List<T> JSON2List<T>(this string input)
        {
            // Every occurrence is removed, not just a leading one, so a nested object whose first
            // key is "d" is also stripped.
            string jsonCleanValue = input.Replace("{ d: ", string.Empty).Replace("{ d:", string.Empty).Replace("{d: ", string.Empty).Replace("{d:", string.Empty).Trim();

            // A shorter result means an envelope was removed; the last character is then taken as
            // the envelope's closing brace and dropped.
            if (input.Trim().Length > jsonCleanValue.Length)
            {
                jsonCleanValue = jsonCleanValue.Substring(0, jsonCleanValue.Length - 1);
            }

            return JsonConvert.DeserializeObject<List<T>>(jsonCleanValue);
        }

        /// <summary>
        /// Converta a string JSON no formato de Classe
        /// </summary>
        /// <typeparam name="T">Tipo da classe</typeparam>
        /// <param name="input">Texto JSON</param>
        /// <returns>Instancia da classe</returns>
        public static T JSON2Class<T>(this string input)
        {
            // Only a leading envelope counts; this spacing-tolerant pattern also matches "{ d :"
            // forms that the other readers miss.
            bool existPropertyD = Regex.IsMatch(input, @"^{\s??d\s??:\s??");

            string jsonCleanValue = input.Replace("{ d: ", string.Empty).Replace("{ d:", string.Empty)
                .Replace("{d: ", string.Empty).Replace("{d:", string.Empty)
                .Replace("{ d :", string.Empty).Replace("{d :", string.Empty).Trim();

            if (existPropertyD)
            {
                // The length is read before the second trim, but the first trim has already left
                // no trailing spaces, so one closing brace is cut.
                jsonCleanValue = jsonCleanValue.Trim().Substring(0, jsonCleanValue.Length - 1);
            }
            
            // An input without an envelope is parsed unchanged.
            return JsonConvert.DeserializeObject<T>(jsonCleanValue);
        }

        /// <summary>
        /// Converta a string JSON no formato de dicionario
        /// </summary>
        /// <param name="input">Texto JSON</param>
        /// <returns>Instancia da classe</returns>
        public static Dictionary<string, object> JSON2ParametersDictionary(this string input)
        {
            string jsonCleanValue = input.Replace("{ d: ", string.Empty).Replace("{ d:", string.Empty).Replace("{d: ", string.Empty).Replace("{d:", string.Empty).Trim();

            // Same rule as JSON2List: any removal drops the final character as the envelope's
            // closing brace.
            if (input.Trim().Length > jsonCleanValue.Length)
            {
                jsonCleanValue = jsonCleanValue.Substring(0, jsonCleanValue.Length - 1);
            }

            // Nested objects and arrays arrive as Json.NET token objects, not as dictionaries or
            // lists.
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonCleanValue);
        }

        /// <summary>
        /// Converta a string JSON no formato de Tabela
        /// </summary>
        /// <param name="input">Texto JSON</param>
        /// <returns>Tabela convertida</returns>
        public static DataTable JSON2DataTable(this string input)
        {
            string jsonCleanValue = input.Replace("{ d: ", string.Empty).Replace("{ d:", string.Empty).Replace("{d: ", string.Empty).Replace("{d:", string.Empty).Trim();

            if (input.Trim().Length > jsonCleanValue.Length)
            {
                jsonCleanValue = jsonCleanValue.Substring(0, jsonCleanValue.Length - 1);
            }

            // Expects an array of flat objects; column types come from the first row.
            return JsonConvert.DeserializeObject<DataTable>(jsonCleanValue);
        }
    }

    public class LowercaseContractResolver : DefaultContractResolver
    {
        protected override string ResolvePropertyName(string propertyName)
        {
            // Uses the current culture's lowercasing, so names can differ under cultures with
            // special casing rules.
            return propertyName.ToLower();
        }
    }
}
