/*
 * Has two codes, and Generic_Error comes first, so it is the default value 0.
 */
namespace RalsaZo.Models.Partners
{
    public enum ZenviaDetailCodeEnum
    {
        Generic_Error,
        Zenvia_Error
    }
}
