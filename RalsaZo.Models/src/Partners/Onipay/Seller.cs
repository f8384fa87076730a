namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Seller
    /// </summary>
    public class Seller
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Seller's name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Date the seller was created yyyy-MM-dd'T'HH:mm:ss.SS+000 
        /// </summary>
        public string dateCreation { get; set; }
    }
}
