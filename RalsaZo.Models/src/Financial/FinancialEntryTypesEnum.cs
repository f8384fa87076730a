/*
 * Names financial entry kinds by fixed integer codes, numbered 1 through 8 without gaps.
 */
namespace RalsaZo.Models.Financial
{
    public enum FinancialEntryTypesEnum
    {
        Debit = 1,
        Credit = 2,
        Transfer = 3,
        DebitAdjustment = 4,
        CreditAdjustment = 5,
        Cash = 6,
        Event = 7,
        Movement = 8,
    }
}
