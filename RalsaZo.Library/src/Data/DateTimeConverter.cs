using Newtonsoft.Json.Converters;

namespace RalsaZo.Library.Data
{
    /// <summary>
    /// Dates as the ERP's pages write them: "dd/MM/yyyy HH:mm:ss".
    /// </summary>
    public class DateTimeConverter : IsoDateTimeConverter
    {
        public DateTimeConverter()
        {
            DateTimeFormat = "dd/MM/yyyy HH:mm:ss";
        }
    }
}
