namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Passenger
    /// </summary>
    public class Passenger
    {
        /// <summary>
        /// Name of the passenger who will travel
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Document of the passenger
        /// </summary>
        public string document { get; set; }

        /// <summary>
        /// yyyy-MM-dd'T'HH:mm:ss.SS+000
        /// </summary>
        public string birthDate { get; set; }

        /// <summary>
        /// Nationality of the passenger
        /// </summary>
        public string nationality { get; set; }

        /// <summary>
        /// Whether the passenger is a frequent traveler
        /// </summary>
        public bool frequentTraveler { get; set; }

        /// <summary>
        /// Whether is passenger in need of special assistance
        /// </summary>
        public bool specialNeeds { get; set; }

        /// <summary>
        /// Loyalty
        /// </summary>
        public Loyalty loyalty { get; set; }
    }
}
