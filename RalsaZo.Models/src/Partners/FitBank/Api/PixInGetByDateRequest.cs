/*
 * Adds no members, so it carries only the BaseApiRequest fields.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInGetByDateRequest : BaseApiRequest
    {
    }
}
