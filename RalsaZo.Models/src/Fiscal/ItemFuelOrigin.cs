/*
 * Links a fuel origin to an item: an import indicator, origin UF and percentage.
 */
namespace RalsaZo.Models.Fiscal
{
    public class ItemFuelOrigin
    {
        public int ItemFuelOriginID { get; set; }

        public int ItemID { get; set; }

        public int? ImportIndicator { get; set; }

        public string UFOrigin { get; set; }

        /// <summary>
        /// Nullable double, so null means no percentage was given.
        /// </summary>
        public double? UFPercentageOriginating { get; set; }
    }
}
