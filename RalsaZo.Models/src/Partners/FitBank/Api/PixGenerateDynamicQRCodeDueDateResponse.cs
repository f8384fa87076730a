/*
 * Due-date QR code generation result: document number, expiration date, conciliation id, hash code
 * and the QR image as Base64 text.
 */
using System;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGenerateDynamicQRCodeDueDateResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string ConciliationId { get; set; }
        public string HashCode { get; set; }
        public string QRCodeBase64 { get; set; }
    }
}
