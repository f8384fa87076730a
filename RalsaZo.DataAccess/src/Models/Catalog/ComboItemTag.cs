/*
 * A tag on a combo item or its alternative, with an IsExtra flag and the tag's ID and name.
 */
namespace RalsaZo.Models.Catalog
{
    public class ComboItemTag
    {
        public int AlternativeComboItemID { get; set; }
        public int ComboItemID { get; set; }
        public int ComboItemTagID { get; set; }
        public bool IsExtra { get; set; }
        public string Name { get; set; }
        public int TagID { get; set; }
    }
}
