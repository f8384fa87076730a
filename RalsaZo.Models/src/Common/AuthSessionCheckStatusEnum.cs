/*
 * Reports the result of checking an auth session. Values 0 to 5 match AuthSessionStatusEnum number
 * for number, with Valid at Active's 1. Values 101, 123 and 124 match AuthTokenCheckStatusEnum, so
 * an integer cast carries these members across.
 */
namespace RalsaZo.Models.Common
{
    /// <summary>
    /// 		
    /// 	AuthSessionCheckStatusEnum
    /// 	None = 0
    /// 	Valid = 1
    /// 	InactivedBySystem = 2
    /// 	InactivedByLogOff = 3
    /// 	InactivedByExpiration = 4
    /// 	
    /// 	InactivedByNewLogin = 5
    /// 	
    /// 	IpNotAllowed = 101
    /// 	
    /// </summary>
    public enum AuthSessionCheckStatusEnum : int
    {
        None = 0,
        Valid = 1,
        InactivedBySystem = 2,
        InactivedByLogOff = 3,
        InactivedByExpiration = 4,
        InactivedByNewLogin = 5,
        IpNotAllowed = 101,
        ItsNotServiceAuthSession = 123,
        ItsNotUserAuthSession = 124
    }
}
