namespace RalsaZo.Models.General
{
    /// <summary>
    /// Values jump from 3 to 10, and no member is 0.
    /// </summary>
    public enum UseFeature
    {
        /// <summary>
        /// NFe
        /// </summary>
        NFe = 1,

        /// <summary>
        /// NFCe
        /// </summary>
        NFCe = 2,

        /// <summary>
        /// NFSe
        /// </summary>
        NFSe = 3,

        /// <summary>
        /// Coca-Cola
        /// </summary>
        CocaCola = 10,
    }
}
