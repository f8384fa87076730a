/*
 * Lookup by id that returns a single PixInRefund record.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInRefundGetByIdResponse : BaseApiResponse
    {
        public PixInRefund RefundPixIn { get; set; }
    }
}
