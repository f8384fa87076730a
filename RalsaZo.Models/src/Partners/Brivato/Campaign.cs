/*
 * Two-field campaign record with no JsonProperty attributes, so the property names themselves
 * serve as the JSON keys.
 */
using RalsaZo.Models.Common;

using System;


namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class Campaign
    {
        public String IdCampanha { get; set; }
        public String Nome { get; set; }
    }
}
