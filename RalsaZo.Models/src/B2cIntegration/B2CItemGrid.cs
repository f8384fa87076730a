/*
 * Pairs one local grid entry (ItemGridID, name, stock) with its store-side counterpart
 * (B2cItemGridRefId, name, stock) under an item and configuration. The local fields are nullable,
 * so a store grid can be held here without a local match.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemGrid
    {
        public int B2cItemGridID { get; set; }

        public int B2cItemID { get; set; }

        public int B2cConfigurationID { get; set; }

        public int? ItemGridID { get; set; }

        public string ItemGridName { get; set; }

        public decimal? ItemGridCurrentStock { get; set; }

        public string B2cItemGridRefId { get; set; }

        public string ItemGridB2cName { get; set; }

        public decimal? ItemGridB2cCurrentStock { get; set; }

        public int SizeId { get; set; }

        public int ColorId { get; set; }

        public List<B2cItemGridOptionValue> OptionValues { get; set; }
    }
}
