/*
 * Registration outcomes grouped by value range: 1 success, 2 to 6 domain problems, 10 and 11 code
 * and install lookups, 901 and 902 rejected requests, 999 unexpected.
 */
namespace RalsaZo.Models.Register
{
    public enum RegisterResponseStatusEnum
    {
        OK = 1,

        DomainInUse = 2,
        InvalidDomainSpacesNotAllowed = 3,
        InvalidDomainSpecialCharactersNotAllowed = 4,
        InvalidDomainNotAllowed = 5,
        InvalidDomainTermNotAllowed = 6,

        ExternalCodeInUse = 10,
        InstallNotFound = 11,

        InvalidRequest = 901,
        Forbidden = 902,

        UnexpectedError = 999
    }
}
