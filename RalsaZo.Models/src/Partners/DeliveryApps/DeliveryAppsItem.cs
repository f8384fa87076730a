/*
 * Models a menu item offered on delivery apps, with its option groups and per-partner data.
 * ItemGuid and ItemOfferGuid build deterministic Guids from the install ID and the item ID.
 * TryGetOptionPartnerData walks Groups and then their Options to find the option an external code
 * refers to. For PedePronto and OpenDelivery it matches by option Guid, and for every other
 * partner it matches by stored partner codes.
 */
using RalsaZo.Models.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsItem
    {
        public int DeliveryAppsItemID { get; set; }
        public int DeliveryAppsCategoryID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
        public bool IsMultiple { get; set; }
        public int? ItemID { get; set; }
        public bool IsActive { get; set; }
        public decimal OriginalValue { get; set; }
        public decimal SaleValue { get; set; }
        public List<DeliveryAppsItemOptionGroup> Groups { get; set; }
        public List<DeliveryAppsItemPartnerData> PartnersData { get; set; }
        public Item Item { get; set; }

        /// <summary>
        /// Packs installID into the first four bytes, then zero, then the Item catalog type, then
        /// the eight bytes of DeliveryAppsItemID as an Int64. The same inputs always give the same
        /// Guid.
        /// </summary>
        public Guid ItemGuid(int installID)
        {
            return new Guid(installID, 0, (int)CatalogItemTypeEnum.Item, BitConverter.GetBytes((Int64)DeliveryAppsItemID));
        }

        /// <summary>
        /// Uses the same layout as ItemGuid but with the DeliveryAppsItem type, so one record
        /// yields two Guids that differ only in that field.
        /// </summary>
        public Guid ItemOfferGuid(int installID)
        {
            return new Guid(installID, 0, (int)CatalogItemTypeEnum.DeliveryAppsItem, BitConverter.GetBytes((Int64)DeliveryAppsItemID));
        }

        /// <summary>
        /// Returns the first entry for the partner, or null if there is none; PartnersData must not
        /// be null.
        /// </summary>
        public DeliveryAppsItemPartnerData GetPartnerData(PartnersEnum partnerEnum)
        {
            return PartnersData.FirstOrDefault(x => x.Partner == partnerEnum);
        }


        /// <summary>
        /// Also requires ExternalCode to equal the given code, ignoring case under the current
        /// culture. Entries whose ExternalCode is null never match.
        /// </summary>
        public DeliveryAppsItemPartnerData GetPartnerData(PartnersEnum partnerEnum, string externalCode)
        {
            return PartnersData.FirstOrDefault(x => x.Partner == partnerEnum && x.ExternalCode?.Equals(externalCode, StringComparison.CurrentCultureIgnoreCase) == true);
        }

        /// <summary>
        /// When it returns false, all three out values are null. When several options match, the
        /// first one in group order and then option order wins.
        /// </summary>
        public bool TryGetOptionPartnerData(PartnersEnum partnerEnum, string externalCode, out DeliveryAppsItemOptionGroup itemGroup, out DeliveryAppsItemOption itemOption, out DeliveryAppsItemOptionPartnerData optionPartner, int installID)
        {

            if (Groups == null || Groups.Count == 0)
            {
                itemGroup = null;
                itemOption = null;
                optionPartner = null;
                return false;
            }


            foreach (var group in Groups)
            {
                // Null groups and groups without options are skipped instead of ending the search.
                if (group == null || group.Options == null || group.Options.Count == 0)
                    continue;

                foreach (var option in group.Options)
                {
                    // For these two partners the external code is the option's own Guid, so the
                    // match is by Guid rather than by stored partner codes.
                    if (partnerEnum == PartnersEnum.PedePronto || partnerEnum == PartnersEnum.OpenDelivery)
                    {
                        // Dashes are stripped from both sides, so a code sent as 32 hex digits
                        // matches the hyphenated Guid string. Equals is ordinal here, so the case
                        // must match the lowercase hex that Guid.ToString produces.
                        var optionGuid = System.Text.RegularExpressions.Regex.Replace(option.OptionGuid(installID).ToString(), @"[-]", "");
                        var optionExternalCode = System.Text.RegularExpressions.Regex.Replace(externalCode, @"[-]", "");

                        if (!optionGuid.Equals(optionExternalCode))
                            continue;

                        itemGroup = group;
                        itemOption = option;
                        // This may be null if the option has no partner data for this partner, but
                        // the method still returns true.
                        optionPartner = option.GetPartnerData(partnerEnum);

                        return true;

                    } else {

                        var op = option.GetPartnerData(partnerEnum, externalCode);
                        if (op != null)
                        {
                            itemGroup = group;
                            itemOption = option;
                            optionPartner = op;

                            return true;
                        }
                    }

                }
            }



            itemGroup = null;
            itemOption = null;
            optionPartner = null;
            return false;
        }
    }
}
