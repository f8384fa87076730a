/*
 * Its only member, Approved, equals 0, so a default value reads as Approved.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public enum AccountRequestStatus
    {
        Approved
    }
}
