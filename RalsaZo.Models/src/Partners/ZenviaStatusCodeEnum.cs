/*
 * Has one member, Generic_Error, which is the default value 0.
 */
namespace RalsaZo.Models.Partners
{
    public enum ZenviaStatusCodeEnum
    {
        Generic_Error
    }
}
