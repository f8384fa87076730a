/*
 * Price reference for one EAN in one state (UF). It gives maximum, average and minimum values over
 * 30, 60 and 90 days, plus product name, NCM, group, category, subcategory and image.
 */
namespace RalsaZo.Models.Partners.Brabedor.RightPrice
{
    public class BrabedorRightPriceResponse
    {
        public string EAN { get; set; }

        public string UF { get; set; }

        /// <summary>
        /// The numeric suffix names the window. MaxValue30, AvgValue30 and MinValue30 belong
        /// together, and the same holds for 60 and 90.
        /// </summary>
        public decimal MaxValue30 { get; set; }

        public decimal AvgValue30 { get; set; }

        public decimal MinValue30 { get; set; }

        public decimal MaxValue60 { get; set; }

        public decimal AvgValue60 { get; set; }

        public decimal MinValue60 { get; set; }

        public decimal MaxValue90 { get; set; }

        public decimal AvgValue90 { get; set; }

        public decimal MinValue90 { get; set; }

        public string Name { get; set; }

        public string NCM { get; set; }

        public string Group { get; set; }

        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Image { get; set; }
    }
}
