namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Address
    /// </summary>
    public class Address
    {
        /// <summary>
        /// Street
        /// </summary>
        public string street { get; set; }

        /// <summary>
        /// Street number
        /// </summary>
        public string portNumber { get; set; }

        /// <summary>
        /// Neighborhood
        /// </summary>
        public string location { get; set; }

        /// <summary>
        /// Additional information, address complement
        /// </summary>
        public string complement { get; set; }

        /// <summary>
        /// City
        /// </summary>
        public string city { get; set; }

        /// <summary>
        /// State
        /// </summary>
        public string state { get; set; }

        /// <summary>
        /// CEP (ZIP code)
        /// </summary>
        public string zipCode { get; set; }

        /// <summary>
        /// Country
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// <para>NULL/[EMPTY]: Not informed</para>
        /// <para>1: Home</para>
        /// <para>2: Commercial</para>
        /// <para>3: Billing</para>
        /// <para>4: Delivery</para>
        /// <para>5: Recipient</para>
        /// <para>6: Other</para>
        /// </summary>
        public int addressType { get; set; }

    }
}
