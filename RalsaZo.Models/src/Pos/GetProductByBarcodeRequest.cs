/*
 * Asks for a product by barcode, with PdvID and PdvKeyControl identifying the caller.
 */
namespace RalsaZo.Models.Pos
{
    public class GetProductByBarcodeRequest
    {
        public int PdvID { get; set; }
        public string PdvKeyControl { get; set; }
        public string Barcode { get; set; }
    }
}
