/*
 * Request for a billing file over a date range given as strings, for one sponsor and sequence
 * number.
 */
using System;

namespace RalsaZo.Models.Partners.SuperTroco
{

    public class BillingFilePostRequest
    {
        public String startDate { get; set; }

        public String endDate { get; set; }

        public string sponsorId { get; set; }

        public int sequence { get; set; }
    }
}
