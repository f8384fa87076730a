/*
 * A JSON serializer whose constructor registers DateTimeConverter, so each instance uses it.
 */
using RalsaZo.Library.Data;
using Newtonsoft.Json;

namespace RalsaZo.Library.WCF
{
    internal class Serializer : JsonSerializer
    {
        public Serializer()
        {
            Converters.Add(new DateTimeConverter());
        }
    }
}
