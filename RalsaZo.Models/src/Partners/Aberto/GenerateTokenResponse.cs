/*
 * Declares an empty class with no members.
 */
namespace RalsaZo.Models.Partners.Aberto
{
    public class GenerateTokenResponse
    {
    }
}
