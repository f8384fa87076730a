namespace RalsaZo.Models.Location
{
    /// <summary>
    /// 		CountriesEnum
    /// 	
    /// 		Brasil = 23
    /// 	
    /// </summary>
    public enum CountriesEnum
    {
        /// <summary>
        /// Only member is 23; other values are not named.
        /// </summary>
        Brasil = 23
    }
}
