/*
 * One named note, linked to its category by ItemCategoryID.
 */
namespace RalsaZo.Models.Configuration
{
    public class ItemCategoryNote
    {
        public int ItemCategoryNoteID { get; set; }
        public string Name { get; set; }
        public int ItemCategoryID { get; set; }
    }
}
