/*
 * Shapes of a Google Geocoding API reply, with lower-case names matching its JSON keys: status,
 * error_message and results, plus nested bounds, viewport, location and address components.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Location.ZipCodePartner
{
    public class GoogleGeoCode
    {
        public string error_message { get; set; }

        public string status { get; set; }

        public List<Result> results { get; set; }

    }

    public class Bounds
    {
        public Location northeast { get; set; }
        public Location southwest { get; set; }
    }

    public class Location
    {
        /// <summary>
        /// float holds about seven significant digits for lat and lng.
        /// </summary>
        public float lat { get; set; }
        public float lng { get; set; }
    }

    public class Viewport
    {
        public Location northeast { get; set; }
        public Location southwest { get; set; }
    }

    public class Address_Components
    {
        public string long_name { get; set; }
        public string short_name { get; set; }
        public List<string> types { get; set; }
    }
}
