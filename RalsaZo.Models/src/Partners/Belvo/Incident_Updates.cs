/*
 * Declares a class with no members, so instances carry no data.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class Incident_Updates
    {
    }
}
