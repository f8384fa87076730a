/*
 * Carrier id and name pair, plus a response wrapping a list of carriers under data.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brinks
{
    public class Carrier
    {
        public string CarrierId { get; set; }

        public string CarrierName { get; set; }
    }

    public class  RetrieveCarrierListResponse
    {
        public List<Carrier> data { get; set; }
    }
}
