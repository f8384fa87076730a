/*
 * A discount campaign of one configuration. It holds a discount value flagged as a percentage or
 * not, a minimum value, and a date window from StartDate to EndDate. It also holds an optional set
 * of coupons, rules and an email. States and Type are kept as plain strings.
 */
using System.Collections.Generic;
using System;

namespace RalsaZo.Models.Catalog
{
    public class DiscountCampaign
    {
        public bool Active { get; set; }
        public int ConfigurationID { get; set; }
        public List<DiscountCampaignCoupon> DiscountCampaignCoupons { get; set; }
        public DiscountCampaignEmail DiscountCampaignEmail { get; set; }
        public int DiscountCampaignID { get; set; }
        public List<DiscountCampaignRule> DiscountCampaignRules { get; set; }
        public decimal DiscountValue { get; set; }
        public DateTime EndDate { get; set; }
        public bool HasCoupons { get; set; }
        public bool IsPercentage { get; set; }
        public decimal MinimumValue { get; set; }
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public string States { get; set; }
        public string Type { get; set; }
    }
}
