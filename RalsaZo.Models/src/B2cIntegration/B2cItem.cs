/*
 * Holds one item as a B2C configuration reports it, paired with the optional local catalog item
 * and stock it maps to. It also carries grid data, an enabled flag, a status and a message. The
 * static helper turns a status string into ItemStatus.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItem
    {
        public int B2cItemID { get; set; }

        public int B2cConfigurationID { get; set; }

        public string B2cItemRefId { get; set; }

        public string ItemB2cBarCode { get; set; }

        public string ItemB2cName { get; set; }

        /// <summary>
        /// Nullable, so a missing stock figure stays distinct from zero; ItemCurrentStock mirrors
        /// this for the local side.
        /// </summary>
        public decimal? ItemB2cCurrentStock { get; set; }

        public decimal? ItemB2cValue { get; set; }

        public string CategoryB2cRefId { get; set; }

        public string ItemB2cCategoryName { get; set; }

        public string SubCategoryB2cRefId { get; set; }

        public string ItemB2cSubCategoryName { get; set; }

        public int? ItemID { get; set; }

        public decimal? ItemCurrentStock { get; set; }

        public static ItemStatus FromItemStatus(string status)
        {
            // Matching ignores case through ToUpper, and a null status throws there. "accepted"
            // maps to APPROVED, "Denied" to REJECTED, and unrecognised text such as "foo" falls to
            // PENDING.
            switch (status.ToUpper())
            {
                case "ACCEPTED":
                case "APPROVED":
                    return ItemStatus.APPROVED;
                case "PENDING":
                    return ItemStatus.PENDING;
                case "DENIED":
                case "REJECTED":
                    return ItemStatus.REJECTED;
                default:
                    return ItemStatus.PENDING;
            }
        }

        public bool HasGrid { get; set; }

        public bool IsEnabled { get; set; }

        public ItemStatus ItemStatus { get; set; }

        public string Message { get; set; }

        public List<B2cItemGrid> B2cItemGridList { get; set; }
        public List<B2cItemGridOption> Options { get; set; }
        public List<B2cItemGridValue> Values { get; set; }
        public Item Item { get; set; }
    }
}
