/*
 * Json.NET converter for int and int? that reads null or blank-string tokens as an empty value
 * instead of failing, and writes values unchanged.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalsaZo.Utils
{
    public class IntConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Int32) || objectType == typeof(int?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            JToken t = JToken.Load(reader);
            if (t.Type == JTokenType.Null || (t.Type == JTokenType.String && string.IsNullOrWhiteSpace(t.ToString())))
            {
                // A non-nullable int target gets 0; for example, "  " read into int? yields null.
                // Other tokens go through ToObject<int>.
                return (objectType == typeof(int?) ? null : 0);
            }
            return t.ToObject<int>();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}
