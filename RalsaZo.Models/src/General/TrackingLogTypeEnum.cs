namespace RalsaZo.Models.General
{
    /// <summary>
    /// Single member; the default value 0 is not FreeTrial.
    /// </summary>
    public enum TrackingLogTypeEnum
    {
        /// <summary>
        /// Teste grátis
        /// </summary>
        FreeTrial = 1,
    }
}
