/*
 * Empty request type that carries no fields at all.
 */
namespace RalsaZo.Models.Pos
{
    public class GetInstallSummaryInfoRequest
    {
    }
}
