/*
 * Adds no members, so an instance carries only what BaseApiRequest defines.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutCancelRequest : BaseApiRequest
    {
    }
}
