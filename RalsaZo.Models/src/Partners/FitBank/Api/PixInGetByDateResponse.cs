/*
 * Date-based lookup result holding a list of PixIn records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInGetByDateResponse : BaseApiResponse
    {
        public List<PixIn> PixInList { get; set; }
    }
}
