/*
 * Date filter with string start and end dates and an integer type.
 */
using System;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletDateRequest
    {
        public string Initial { get; set; }
        public string Final { get; set; }
        public int Type { get; set; }
    }
}
