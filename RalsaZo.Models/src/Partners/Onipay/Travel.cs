namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Travel
    /// </summary>
    public class Travel
    {
        /// <summary>
        /// Flight type
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Departure flight
        /// </summary>
        public FlightDeparture flightDeparture { get; set; }

        /// <summary>
        /// Return flight
        /// </summary>
        public FlightReturn flightReturn { get; set; }

        /// <summary>
        /// Passenger list
        /// </summary>
        public Passenger[] passengers { get; set; }
    }
}
