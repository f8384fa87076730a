/*
 * Same members as the 30 and 60 day classes: product description, image, NCM and cost, with
 * minimum and maximum retail and wholesale values.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorRightPricePeriod
{
    public class PeriodLast90days
    {
        public string Description { get; set; }
        public string Image { get; set; }
        public string NCM { get; set; }
        public float Cost { get; set; }
        public float RetailValueMin { get; set; }
        public float RetailValueMax { get; set; }
        public float WholeSaleValueMin { get; set; }
        public float WholeSaleValueMax { get; set; }
    }
}
