/*
 * Date-based result holding a list of PixInRefund records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInRefundGetByDateResponse : BaseApiResponse
    {
        public List<PixInRefund> RefundPixInList { get; set; }
    }
}
