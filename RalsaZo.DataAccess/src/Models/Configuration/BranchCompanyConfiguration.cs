/*
 * Declares nothing inside its body, so it carries no state.
 */
namespace RalsaZo.Models.Configuration
{
    public class BranchCompanyConfiguration
    {
    }
}
