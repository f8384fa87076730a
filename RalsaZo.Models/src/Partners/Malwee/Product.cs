/*
 * Holds a product with English-named properties, using strings for codes and descriptions and a
 * decimal for SaleValue.
 */
namespace RalsaZo.Models.Partners.Malwee
{
    public class Product
    {
        public string Code { get; set; }
        public string Barcode { get; set; }
        public string Ncm { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string Size { get; set; }
        public decimal SaleValue { get; set; }

        /// <summary>
        /// ProductLine and its two detail fields form three levels of text, and nothing here checks
        /// that they agree.
        /// </summary>
        public string ProductLine { get; set; }
        public string ProductLineDetail { get; set; }
        public string ProductLineDetailComplement { get; set; }
        public string Gender { get; set; }
        public string AgeGroup { get; set; }
        public string Colection { get; set; }
        public string Brand { get; set; }
    }
}
