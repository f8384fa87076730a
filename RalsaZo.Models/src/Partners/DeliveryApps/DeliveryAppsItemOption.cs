/*
 * Models one choice inside an option group, with its prices, an optional ItemID and per-partner
 * data. OptionGuid gives the deterministic Guid that DeliveryAppsItem.TryGetOptionPartnerData
 * compares against external codes for PedePronto and OpenDelivery.
 */
using RalsaZo.Models.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsItemOption
    {
        public int DeliveryAppsItemOptionID { get; set; }
        public int DeliveryAppsItemOptionGroupID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
        public int? ItemID { get; set; }
        public bool IsActive { get; set; }
        public decimal OriginalValue { get; set; }
        public decimal SaleValue { get; set; }
        public List<DeliveryAppsItemOptionPartnerData> PartnersData { get; set; }
        public Item Item { get; set; }

        /// <summary>
        /// Uses the same byte layout as the item Guids but with the DeliveryAppsItemOption type, so
        /// an option and an item with equal IDs still get different Guids.
        /// </summary>
        public Guid OptionGuid(int installID)
        {
            return new Guid(installID, 0, (int)CatalogItemTypeEnum.DeliveryAppsItemOption, BitConverter.GetBytes((Int64)DeliveryAppsItemOptionID));
        }

        public DeliveryAppsItemOptionPartnerData GetPartnerData(PartnersEnum partnerEnum)
        {
            return PartnersData.FirstOrDefault(x => x.Partner == partnerEnum);
        }


        /// <summary>
        /// Matches on partner and on ExternalCode ignoring case, and returns null when nothing
        /// matches; PartnersData must be non-null.
        /// </summary>
        public DeliveryAppsItemOptionPartnerData GetPartnerData(PartnersEnum partnerEnum, string externalCode)
        {
            return PartnersData.FirstOrDefault(x => x.Partner == partnerEnum && x.ExternalCode?.Equals(externalCode, StringComparison.CurrentCultureIgnoreCase) == true);
        }
    }
}
