/*
 * Holds a timestamp and a response code string for one confirmation.
 */
using System;
using static RalsaZo.Models.Tecban.Base.BaseResponse;

namespace RalsaZo.Models.Tecban
{
    public class Confirmed
    {
        public DateTime DateTime { get; set; }
        public string ResponseCode { get; set; }
    }
}
