/*
 * Five billing file states numbered 1 to 5; an unset value of 0 matches no member.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.SuperTroco
{
    public enum BillingFileStatus
    {
        StatusOne = 1,
        StatusTwo = 2,
        StatusThree = 3,
        StatusFour = 4,
        StatusFive = 5
    }
}
