namespace RalsaZo.Models.Security
{
    /// <summary>
    /// Result of authenticating against the auth service. The status fields describe the call; the
    /// session fields describe the token.
    /// </summary>
    public class AuthenticateService
    {
        /// <summary>
        /// Code of result
        /// </summary>
        public int StatusID { get; set; }
              
        /// <summary>
        /// Description of result
        /// </summary>
        public string StatusName { get; set; }

        /// <summary>
        /// AuthSession of token
        /// </summary>
        public AuthSession AuthSession { get; set; }
              
        /// <summary>
        /// AuthSessionStatusID of token
        /// </summary>
        public int AuthSessionStatusID { get; set; }
              
        /// <summary>
        /// AuthSessionStatusName of token
        /// </summary>
        public string AuthSessionStatusName { get; set; }
              
        /// <summary>
        /// Auth token value
        /// </summary>
        public string Token { get; set; }
              
        /// <summary>
        /// Time until token expiration
        /// </summary>
        public long ExpireIn { get; set; }
    }
}
