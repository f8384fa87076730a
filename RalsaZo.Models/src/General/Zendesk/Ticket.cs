/*
 * Declares an empty class with no members.
 */
namespace RalsaZo.Models.General.Zendesk
{
    public class Ticket
    {
    }
}
