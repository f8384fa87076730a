/*
 * Declares an empty class with no members.
 */
namespace RalsaZo.Models.Fiscal
{
    public class ErrorInfo
    {
    }
}
