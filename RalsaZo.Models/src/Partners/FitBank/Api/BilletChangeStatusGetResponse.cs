/*
 * Change status result with the protocol number, the status text and the same change elements that
 * the change request sends.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletChangeStatusGetResponse : BaseApiResponse
    {
        public int ProtocolNumber { get; set; }
        public string Status { get; set; }
        public List<BilletChange> Changes { get; set; }
    }
}
