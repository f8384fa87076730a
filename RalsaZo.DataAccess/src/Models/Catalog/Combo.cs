/*
 * A sellable combo of items: its codes, sale value, unit and POS button, plus the ComboItems that
 * make it up. ItemUnit is the fiscal model reached through an alias, kept beside its ItemUnitID
 * key.
 */
using RalsaZo.Models.Configuration;
using System.Collections.Generic;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Models.Catalog
{
    public class Combo
    {
        public string BarCode { get; set; }
        public int ComboID { get; set; }
        public List<ComboItem> ComboItems { get; set; }
        public string InternalCode { get; set; }
        public bool IsActive { get; set; }
        public RalsaZo.Models.Configuration.PosButton ItemPosButton { get; set; }
        public int ItemTypeID { get; set; }
        public ItemUnit ItemUnit { get; set; }
        public int ItemUnitID { get; set; }
        public string Name { get; set; }
        public string RalsaZoName { get; set; }
        public decimal SaleValue { get; set; }
    }
}
