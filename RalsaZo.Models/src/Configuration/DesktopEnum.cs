namespace RalsaZo.Models.Configuration
{
    /// <summary>
    /// 		
    /// 	DesktopEnum
    /// 	
    /// 	Desktop = 1
    /// 	NewDesktopWebApp = 2
    /// 	
    /// </summary>
    public enum DesktopEnum
    {
        /// <summary>
        /// Values start at 1; 0 is undefined.
        /// </summary>
        Desktop = 1,
        NewDesktopWebApp = 2
    }
}
