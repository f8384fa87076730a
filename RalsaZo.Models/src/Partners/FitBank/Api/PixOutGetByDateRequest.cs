/*
 * Adds no members, so it carries only what BaseApiRequest defines.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutGetByDateRequest : BaseApiRequest
    {
    }
}
