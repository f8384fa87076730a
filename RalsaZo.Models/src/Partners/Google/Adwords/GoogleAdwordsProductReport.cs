
/*
 * Declares an empty class with no members or behaviour.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsProductReport
    {
    }
}
