namespace RalsaZo.Common
{
    /// <summary>
    /// What an auth token carries: the sign-in session it belongs to.
    /// </summary>
    public class TokenInfo
    {
        public string AuthSessionID { get; set; }
    }
}
