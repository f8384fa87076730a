/*
 * Data holder for an install's marketplace setup: legal and contact details, address, activity and
 * publish dates, about and policy texts, optional order value limits, shipping settings and a
 * validation result. IsValid is a plain settable flag, not computed from the other fields.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Marketplace
{
    public class MarketplaceConfiguration
    {
        public int InstallID { get; set; }
        public string OfficialName { get; set; }
        public string Cnpj { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string NotificationEmail { get; set; }
        public bool ConfigurationActive { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        public DateTime? LastExecuteDate { get; set; }
        public DateTime? PublishRequestDate { get; set; }
        public DateTime? PublishedDate { get; set; }
        public string AddressStreet { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public string AddressZipcode { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressCountry { get; set; }
        public string AddressQuarter { get; set; }
        public string Ie { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Created empty by the constructor, so messages can be appended without a null check.
        /// </summary>
        public List<string> ErrorList { get; set; }
        /// <summary>
        /// Not initialized by the constructor; stays null until assigned.
        /// </summary>
        public List<MarketplaceConfigurationShipping> ShippingConfigurationList { get; set; }
        public string AboutText { get; set; }
        public string PolicyText { get; set; }
        public decimal? MinimumOrderValue { get; set; }
        public decimal? MaximumOrderValue { get; set; }

        public MarketplaceConfiguration()
        {
            this.ErrorList = new List<string>();
        }

    }
}
