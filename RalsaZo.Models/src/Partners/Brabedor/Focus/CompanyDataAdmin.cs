/*
 * Declares a class with no members, so instances carry no data.
 */
namespace RalsaZo.Models.Partners.Brabedor.Focus
{
    public class CompanyDataAdmin
    {
    }
}
