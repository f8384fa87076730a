/*
 * Lookup by id that returns a list of PixIn records, not a single one.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInGetByIdResponse : BaseApiResponse
    {
        public List<PixIn> Infos { get; set; }
    }
}
