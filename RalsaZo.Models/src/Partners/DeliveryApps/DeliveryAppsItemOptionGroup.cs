/*
 * Models a group of options on an item, with its required flag, quantity limits and sequence, plus
 * per-partner data that carries its own minimum and maximum.
 */
using RalsaZo.Models.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsItemOptionGroup
    {
        public int DeliveryAppsItemOptionGroupID { get; set; }
        public int DeliveryAppsItemID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsRequired { get; set; }
        public int MinimumQuantity { get; set; }
        public int MaximumQuantity { get; set; }
        public int Sequence { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Puts the DeliveryAppsItemOptionGroup type in the third Guid field, which keeps group
        /// Guids apart from item and option Guids that share the same numeric ID.
        /// </summary>
        public Guid OptionGroupGuid(int installID)
        {
            return new Guid(installID, 0, (int)CatalogItemTypeEnum.DeliveryAppsItemOptionGroup, BitConverter.GetBytes((Int64)DeliveryAppsItemOptionGroupID));
        }
        public List<DeliveryAppsItemOption> Options { get; set; }
        public List<DeliveryAppsItemOptionGroupPartnerData> PartnersData { get; set; }

        /// <summary>
        /// Returns the first entry for the partner, or null; unlike items and options, groups have
        /// no overload that filters by external code.
        /// </summary>
        public DeliveryAppsItemOptionGroupPartnerData GetPartnerData(PartnersEnum partnerEnum)
        {
            return PartnersData.FirstOrDefault(x => x.Partner == partnerEnum);
        }
    }
}
