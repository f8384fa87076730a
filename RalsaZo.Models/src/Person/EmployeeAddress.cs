/*
 * Declares a class with no members, so it carries no data.
 */
namespace RalsaZo.Models.Person
{
    public class EmployeeAddress
    {
    }
}
