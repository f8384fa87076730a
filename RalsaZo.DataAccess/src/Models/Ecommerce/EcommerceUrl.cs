/*
 * An empty class that declares no members.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceUrl
    {
    }
}
