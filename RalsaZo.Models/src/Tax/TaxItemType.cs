/*
 * Names a tax item type by its integer ID, its name and its code.
 */
namespace RalsaZo.Models.Tax
{
    public class TaxItemType
    {
        public int TaxItemTypeID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
