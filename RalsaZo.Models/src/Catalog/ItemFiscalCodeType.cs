/*
 * Carries only the ItemFiscalCodeTypeID integer.
 */
namespace RalsaZo.Models.Catalog
{
    public class ItemFiscalCodeType
    {
        public int ItemFiscalCodeTypeID { get; set; }
    }
}
