/*
 * Holds one generated QR code entry; PrincipalValue is a string, so any numeric use needs parsing
 * by the caller.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixQRCodeInfos
    {
        public int DocumentNumber { get; set; }
        public string HashCode { get; set; }
        public string QRCodeBase64 { get; set; }
        public string PrincipalValue { get; set; }
        public string Identifier { get; set; }
    }
}
