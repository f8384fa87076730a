/*
 * One sale payment keyed by CompanyID, SaleID and SalePaymentID. CieloTransactionData is kept as
 * raw text.
 */
namespace RalsaZo.Models.Partners.Cielo
{
    public class CieloSalePayment
    {
        public int CompanyID { get; set; }
        public int SaleID { get; set; }
        public int SalePaymentID { get; set; }
        public string SalePaymentDescription { get; set; }
        public decimal SalePaymentValue { get; set; }
        public string CieloTransactionData { get; set; }
    }
}
