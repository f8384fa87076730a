/*
 * Sends one barcode to be checked against an online database.
 */
namespace RalsaZo.Models.Pos
{
    public class ValidateBarcodeOnlineDataBaseRequest
    {
        public string Barcode { get; set; }
    }
}
