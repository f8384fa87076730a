namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Cardholder complete data
    /// </summary>
    public class CardHolder
    {
        /// <summary>
        /// Cardholder personal data
        /// </summary>
        public EntityCardHolder entity { get; set; }

        /// <summary>
        /// Cardholder main address
        /// </summary>
        public Address mainAddress { get; set; }

        /// <summary>
        /// Cardholder billing address
        /// </summary>
        public Address billingAddress { get; set; }

        /// <summary>
        /// Cardholder ID
        /// </summary>
        public int? id { get; set; }
    }

}
