/*
 * Date-based result holding a list of PixOutRefund records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutRefundGetByDateResponse : BaseApiResponse
    {
        public List<PixOutRefund> RefundPixOutList { get; set; }
    }
}
