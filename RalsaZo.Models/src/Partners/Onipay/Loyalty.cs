namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Loyalty
    /// </summary>
    public class Loyalty
    {
        /// <summary>
        /// Frequent user program
        /// </summary>
        public string program { get; set; }

        /// <summary>
        /// Benefit category recognized in the program
        /// </summary>
        public string category { get; set; }
    }
}
