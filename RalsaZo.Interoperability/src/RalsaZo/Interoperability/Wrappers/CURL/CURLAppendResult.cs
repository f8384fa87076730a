/*
 * Result codes for appending to a curl string list, where zero means success.
 */
namespace RalsaZo.Interoperability.Wrappers.CURL
{
    public enum CURLAppendResult
    {
        Success = 0,
        MallocReturnedNull = 1,
        ArgumentsNull = 2,
        CurlReturnedNotOk = 3
    }
}
