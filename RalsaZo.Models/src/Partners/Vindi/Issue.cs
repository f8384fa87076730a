/*
 * Holds a single integer id.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Issue
    {
        public int id { get; set; }
    }
}
