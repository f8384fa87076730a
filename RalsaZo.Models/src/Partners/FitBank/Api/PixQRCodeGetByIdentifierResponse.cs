/*
 * Identifier lookup result holding a list of QR code info records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixQRCodeGetByIdentifierResponse : BaseApiResponse
    {
        public List<PixQRCodeInfos> GetPixQRCodeByIdentifierInfos { get; set; }
    }
}
