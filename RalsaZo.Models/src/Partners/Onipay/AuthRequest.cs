namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Authentication
    /// </summary>
    public class AuthRequest
    {
        /// <summary>
        /// Requester identification
        /// </summary>
        public string requesterId { get; set; }
        /// <summary>
        /// Requester password
        /// </summary>
        public string requesterPassword { get; set; }
        /// <summary>
        /// Token expiration period in minutes
        /// </summary>
        public int tokenExpirationPeriod { get; set; }
    }
}
