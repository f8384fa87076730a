/*
 * Models a delivery-app menu category with its items and per-partner records, and resolves a
 * partner's external item code to one of the category's items. Codes for two partners are matched
 * against item Guids computed for an install; codes for all other partners are matched through
 * each item's own partner data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsCategory
    {
        public int DeliveryAppsCategoryID { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Packs the install ID into the first 32 bits, zeroes the next two 16-bit parts, and puts
        /// the category ID, widened to long, into the last 8 bytes in platform byte order. On a
        /// little-endian machine, install 7 and category 5 give
        /// 00000007-0000-0000-0500-000000000000.
        /// </summary>
        public Guid CategoryGuid(int installID)
        {
            return new Guid(installID, 0, 0, BitConverter.GetBytes((long)DeliveryAppsCategoryID));
        }
        public int Sequence { get; set; }
        public List<DeliveryAppsItem> Items { get; set; } 
        public List<DeliveryAppsCategoryPartnerData> PartnersData { get; set; }
        /// <summary>
        /// Returns the first record for the partner, or null if there is none; PartnersData must be
        /// non-null or FirstOrDefault throws.
        /// </summary>
        public DeliveryAppsCategoryPartnerData GetPartnerData(PartnersEnum partnerEnum)
        {
            return PartnersData.FirstOrDefault(x => x.Partner == partnerEnum);
        }
        /// <summary>
        /// Returns the first item in list order that matches and sets the out value to null on a
        /// miss. A null or empty Items returns false without reading installid.
        /// </summary>
        public bool TryGetDeliveryAppsItem(PartnersEnum partnerEnum, string externalCode, out DeliveryAppsItem deliveryAppsItem, int? installid = null)
        {
            if (Items == null)
            {
                deliveryAppsItem = null;
                return false;
            }
            foreach (var item in Items)
            {
                // PedePronto and OpenDelivery codes are item Guids, so these partners need
                // installid; a missing one throws only once there is at least one item to check.
                if(partnerEnum == PartnersEnum.PedePronto || partnerEnum == PartnersEnum.OpenDelivery)
                {
                    if (!installid.HasValue)
                    {
                        throw new Exception();
                    }
                    // Hyphens are stripped from both sides, so a code with or without dashes
                    // matches. Equals is ordinal and case-sensitive, and Guid.ToString gives
                    // lowercase hex, so only a lowercase code can match.
                    var decodedItem = Regex.Replace(item.ItemGuid(installid.Value).ToString(), "[-]", "");
                    var decodedCode = Regex.Replace(externalCode, "[-]", "");

                    if (decodedItem.Equals(decodedCode))
                    {
                        deliveryAppsItem = item;
                        return true;
                    }
                    continue;
                }
                // Every other partner defers to the item's partner data lookup by code; the first
                // item that returns a non-null record wins.
                if (item.GetPartnerData(partnerEnum, externalCode) != null)
                {
                    deliveryAppsItem = item;
                    return true;
                }
            }
            deliveryAppsItem = null;
            return false;
        }
    }
    public class DeliveryAppsCategoryPartnerData
    {
        public int DeliveryAppsCategoryID { get; set; }
        public PartnersEnum Partner { get; set; }
        public string PartnerCategoryID { get; set; }
        public bool IsActive { get; set; }
        public string ExternalCode { get; set; }
        public DeliveryAppsStatusEnum Status { get; set; }
    }
}
