/*
 * Outcome of checking an auth token. It reuses the session check numbers 0 to 5, 101, 123 and 124,
 * and adds NoToken 99, NotFound 100 and Error 190. Error is declared last, but its explicit value
 * sets its numeric order, not its position.
 */
namespace RalsaZo.Models.Common
{
    /// <summary>
    /// 		AuthTokenCheckStatusEnum
    /// 	None = 0
    /// 	Valid = 1
    /// 	InactivedBySystem = 2
    /// 	InactivedByLogOff = 3
    /// 	InactivedByExpiration = 4
    /// 	
    /// 	InactivedByNewLogin = 5
    /// 	
    /// 	NoToken = 99
    /// 	
    /// 	NotFound = 100
    /// 	IpNotAllowed = 101
    /// 	Error = 190
    /// 	
    /// </summary>
    public enum AuthTokenCheckStatusEnum : int
    {
        None = 0,
        Valid = 1,
        InactivedBySystem = 2,
        InactivedByLogOff = 3,
        InactivedByExpiration = 4,
        InactivedByNewLogin = 5,
        NoToken = 99,
        NotFound = 100,
        IpNotAllowed = 101,
        ItsNotServiceAuthSession = 123,
        ItsNotUserAuthSession = 124,
        Error = 190
    }
}
