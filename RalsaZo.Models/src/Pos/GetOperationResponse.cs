/*
 * Empty response type that declares no properties and carries no data.
 */
namespace RalsaZo.Models.Pos
{
    public class GetOperationResponse
    {
    }
}
