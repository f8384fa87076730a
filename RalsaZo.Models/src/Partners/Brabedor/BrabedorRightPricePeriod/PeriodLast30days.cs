/*
 * Describes one product's description, image, NCM and cost, plus minimum and maximum retail and
 * wholesale values. The 60 and 90 day classes have the same members.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorRightPricePeriod
{
    public class PeriodLast30days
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
