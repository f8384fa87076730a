/*
 * Carries fuel-origin data for one item, linked by ItemID. Nullable numeric fields and plain
 * string fields sit side by side, and nothing converts between them.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class ItemFuelOrigin
    {
        public int ItemFuelOriginID { get; set; }
        public int ItemID { get; set; }
        public int? ImportIndicator { get; set; }  
        public string UFOrigin { get; set; }
        public double? UFPercentageOriginating { get; set; }
        public string indImport { get; set; }
        public string cUFOrig { get; set; }
        public string pOrig { get; set; }
    }
}
