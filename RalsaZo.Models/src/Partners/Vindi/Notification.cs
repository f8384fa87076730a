/*
 * Holds a single integer id.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Notification
    {
        public int id { get; set; }
    }
}
