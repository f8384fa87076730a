/*
 * Pairs a SizeID with its Name.
 */
namespace RalsaZo.Models.Catalog
{
    public class Size
    {
        public string Name { get; set; }
        public int SizeID { get; set; }
    }
}
