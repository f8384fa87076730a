/*
 * Result of a due-date QR code change, returning a change document number.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixChangeDynamicQRCodeDueDateResponse : BaseApiResponse
    {
        public int ChangeDocumentNumber { get; set; }
    }
}
