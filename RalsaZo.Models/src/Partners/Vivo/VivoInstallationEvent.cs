/*
 * Declares no members, so instances carry no data.
 */
namespace RalsaZo.Models.Partners.Vivo
{
    public class VivoInstallationEvent
    {
    }
}
