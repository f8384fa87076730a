/*
 * Account levels numbered 1 to 3; the default 0 names none.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public enum AccountTypeEnum
    {
        AccountLimited = 1,
        AccountFull = 2,
        AccountFullUpdate = 3
    }
}
