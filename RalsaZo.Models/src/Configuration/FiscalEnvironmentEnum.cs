namespace RalsaZo.Models.Configuration
{
    /// <summary>
    /// 		
    /// 	FiscalEnvironmentEnum
    /// 	
    /// 	Production = 1
    /// 	Homologation = 2
    /// 	Both
    /// 	
    /// </summary>
    public enum FiscalEnvironmentEnum
    {
        Production = 1,
        Homologation = 2,
        /// <summary>
        /// Both is a third value of its own, not a flag combination of 1 and 2.
        /// </summary>
        Both = 3
    }
}
