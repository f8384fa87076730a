/*
 * Lookup by id that returns a list of PixInfo records, not PixOut records.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutGetByIdResponse : BaseApiResponse
    {
        public List<PixInfo> Infos { get; set; }
    }
}
