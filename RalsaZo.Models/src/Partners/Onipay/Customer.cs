namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Customer
    /// </summary>
    public class Customer
    {
        /// <summary>
        /// Customer ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Customer name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// CPF
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// Birthday
        /// </summary>
        public string birthDate { get; set; }

        /// <summary>
        /// Phone number
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// Customer registration date
        /// </summary>
        public string creationDate { get; set; }
    }
}
