/*
 * Declares an enum with no named members.
 */
namespace RalsaZo.Models.Partners
{
    public enum ZenviaMessageSource
    {
    }
}
