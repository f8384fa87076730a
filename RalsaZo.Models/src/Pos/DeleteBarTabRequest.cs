/*
 * Identifies one bar tab to delete by its integer ID.
 */
namespace RalsaZo.Models.Pos
{
    public class DeleteBarTabRequest
    {
        public int id_bartab { get; set; }
    }
}
