/*
 * A data holder for one price summary row. It has minimum, average and maximum decimal values, an
 * integer day count, and text fields for name, NCM, image and the category levels.
 */
namespace RalsaZo.Models.Partners.Brabedor.RightPrice
{
    public class BrabedorRightPriceData
    {
        public decimal AvgValue { get; set; }
        public string Category { get; set; }
        public int Days { get; set; }
        public string Group { get; set; }
        public string Image { get; set; }
        public decimal MaxValue { get; set; }
        public decimal MinValue { get; set; }
        public string NCM { get; set; }
        public string Name { get; set; }
        public string Subcategory { get; set; }
    }
}
