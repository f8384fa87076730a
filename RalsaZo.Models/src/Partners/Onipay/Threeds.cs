namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// 3D Secure
    /// </summary>
    public class Threeds
    {
        /// <summary>
        /// <para>0: 3-D Secure disabled</para>
        /// <para>1: Iteration 1.0.2</para>
        /// <para>2: Iteration 2.0.0</para>
        /// </summary>
        public string mode { get; set; }

        /// <summary>
        /// URL for redirecting the user's browser to the authentication page
        /// </summary>
        public string authenticationURL { get; set; }
    }
}
