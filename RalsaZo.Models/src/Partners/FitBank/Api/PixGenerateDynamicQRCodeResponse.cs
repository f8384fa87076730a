/*
 * Dynamic QR code generation result: document number, expiration date, conciliation id, hash code
 * and a Base64 QR image.
 */
using System;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGenerateDynamicQRCodeResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string ConciliationId { get; set; }
        public string HashCode { get; set; }
        public string QRCodeBase64 { get; set; }
    }
}
