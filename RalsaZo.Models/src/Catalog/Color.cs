/*
 * Pairs a ColorID with its Name and an Image string.
 */
namespace RalsaZo.Models.Catalog
{
    public class Color
    {
        public int ColorID { get; set; }
        public string Image { get; set; }
        public string Name { get; set; }
    }
}
