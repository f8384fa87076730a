namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Portal settings 
    /// </summary>
    public class CardHolderPortalInfo
    {
        /// <summary>
        /// Send registration email?
        /// </summary>
        public bool sendCreationNotification { get; set; }

        /// <summary>
        /// Token for password creation
        /// </summary>
        public bool tokenStepTwoCreationMode { get; set; }

        /// <summary>
        /// <para>0: Email</para>
        /// <para>1: SMS</para>
        /// <para>2: Both</para>
        /// </summary>
        public int comunicationChannel { get; set; }
    }
}
