namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Flight Departure
    /// </summary>
    public class FlightDeparture
    {
        /// <summary>
        /// Departuring airport
        /// </summary>
        public string originAirport { get; set; }

        /// <summary>
        /// Destination airport
        /// </summary>
        public string destinationAirport { get; set; }

        /// <summary>
        /// Departuring city
        /// </summary>
        public string originCity { get; set; }

        /// <summary>
        /// Destination city
        /// </summary>
        public string destinationCity { get; set; }

        /// <summary>
        /// Flight date
        /// </summary>
        public string date { get; set; }

        /// <summary>
        /// Number of connections
        /// </summary>
        public string numberOfConnections { get; set; }

        /// <summary>
        /// Flight class
        /// </summary>
        public string flightClass { get; set; }

        /// <summary>
        /// Flight class in which the passenger is traveling, which is appropriate for fraud analysis.
        /// </summary>
        public string flightClassCode { get; set; }
    }
}
