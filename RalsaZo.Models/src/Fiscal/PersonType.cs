/*
 * Person kinds; Company is 0, so an unset value means Company.
 */
namespace RalsaZo.Models.Fiscal
{
    public enum PersonType
    {
        Company = 0,
        Person = 1,
        Foreigner = 2
    }
}
