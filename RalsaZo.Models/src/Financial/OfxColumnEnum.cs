/*
 * OFX columns numbered 0 to 7 without gaps, so each value fits a zero-based position.
 */
namespace RalsaZo.Models.Financial
{
    public enum OfxColumnEnum
    {
        Type = 0,
        Date = 1,
        Value = 2,
        Code = 3,
        Checkhum = 4,
        Description = 5,
        Obs = 6,
        Memo = 7
    }
}
