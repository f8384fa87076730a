/*
 * Stock valuation methods numbered 1 to 3; no member is 0, the default.
 */
namespace RalsaZo.Models.Configuration
{
    public enum StockValorizationMethodEnum
    {
        CMP = 1,

        PEPS = 2,

        UEPS = 3
    }
}
