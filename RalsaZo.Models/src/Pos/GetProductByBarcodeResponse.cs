/*
 * Returns the item and its NcmWithIBPT data as plain strings.
 */
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Pos
{
    public class GetProductByBarcodeResponse
    {
        public string Item { get; set; }
        public string NcmWithIBPT { get; set; }
    }
}
