/*
 * State of an auth session: None is 0 and so the default, Active is 1, and 2 to 5 each name a way
 * the session became inactive.
 */
namespace RalsaZo.Models.Common
{
    /// <summary>
    /// 		AuthSessionStatusEnum
    /// 	None = 0,
    /// 	Active = 1,
    /// 	InactivedBySystem = 2,
    /// 	InactivedByLogOff = 3,
    /// 	InactivedByExpiration = 4,
    /// 
    /// 	InactivedByNewLogin = 5
    /// </summary>
    public enum AuthSessionStatusEnum : int
    {
        None = 0,
        Active = 1,
        InactivedBySystem = 2,
        InactivedByLogOff = 3,
        InactivedByExpiration = 4,
        InactivedByNewLogin = 5
    }
}
