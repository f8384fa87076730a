/*
 * Date-based result holding a list of PixOut records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutGetByDateResponse : BaseApiResponse
    {
        public List<PixOut> PixOutList { get; set; }
    }
}
