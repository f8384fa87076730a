/*
 * Declares Movement among the sync models; the class has no members.
 */
namespace RalsaZo.Models.Sync
{
    public class Movement
    {
    }
}
