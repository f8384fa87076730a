/*
 * Credit kinds numbered 1 to 4; the default 0 names none.
 */
namespace RalsaZo.Models.Partners.LeadUser
{
    public enum CreditTypeEnum
    {
        BusinessCredit = 1,
        PersonalCredit = 2,
        AnticipationReceivable = 3,
        WorkingCapital = 4
    }
}
