/*
 * One sale line keyed by CompanyID, SaleID and SaleItemID, with a decimal amount and value.
 */
namespace RalsaZo.Models.Partners.Cielo
{
    public class CieloSaleItem
    {
        public int CompanyID { get; set; }
        public int SaleID { get; set; }
        public int SaleItemID { get; set; }
        public string ItemBarcode { get; set; }
        public string ItemName { get; set; }
        public decimal SaleItemAmount { get; set; }
        public decimal SaleItemValue { get; set; }
    }
}
