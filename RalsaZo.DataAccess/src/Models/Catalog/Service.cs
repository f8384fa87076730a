/*
 * A catalog service with cost, sale value, barcode and active flag. Its unit is the aliased fiscal
 * ItemUnit, kept beside the ItemUnitID key.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Models.Catalog
{
    public class Service
    {
        public bool Active { get; set; }
        public decimal Cost { get; set; }
        public ItemUnit ItemUnit { get; set; }
        public int ItemUnitID { get; set; }
        public string Name { get; set; }
        public int ServiceID { get; set; }
        public decimal Value { get; set; }
        public string Barcode { get; set; }
    }
}
