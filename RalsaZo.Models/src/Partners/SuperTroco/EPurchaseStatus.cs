/*
 * Ten purchase states numbered 1 to 10 in declaration order; an unset field holds 0, which no
 * member names.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.SuperTroco
{
    public enum EPurchaseStatus
    {
        StatusOne = 1,
        StatusTwo = 2,
        StatusThree = 3,
        StatusFour = 4,
        StatusFive = 5,
        StatusSix = 6,
        StatusSeven = 7,
        StatusEight = 8,
        StatusNine = 9,
        StatusTen = 10
    }
}
