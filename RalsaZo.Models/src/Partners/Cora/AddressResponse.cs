/*
 * Declares a class with no members, so instances carry no data.
 */
namespace RalsaZo.Models.Partners.Cora
{
    public class AddressResponse
    {
    }
}
