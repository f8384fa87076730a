/*
 * Product name with a decimal amount per carrier value, plus a response listing them under data.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brinks
{
    public class CarrierValue
    {
        public string productName { get; set; }

        public decimal amount { get; set; }
    }

    public class CarrierValueListResponse
    {
        public List<CarrierValue> data { get; set; }
    }
}
