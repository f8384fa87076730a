/*
 * Holds one signer's token, status, name, email and external id, with signed_at left null when no
 * time is set.
 */
using System;

namespace RalsaZo.Models.Partners.ZapSign
{
    public class Signer
    {
        public string token { get; set; }
        public string status { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public DateTime? signed_at { get; set; }
        public string external_id { get; set; }
    }
}
