/*
 * Declares no members, so any instance carries no data.
 */
namespace RalsaZo.Models.Register
{
    public class CompanyUpdateRequiredDataResponse
    {
    }
}
