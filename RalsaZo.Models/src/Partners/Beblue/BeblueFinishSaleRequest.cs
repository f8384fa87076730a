/*
 * Finish-sale shapes: the request wraps a send object that pairs sale info with SaleId, and the
 * reply returns SaleId with a Status string.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueFinishSaleRequest
    {
        public BeblueFinishSaleSend FinishSaleSend { get; set; }
    }

    public class BeblueFinishSaleSend
    {
        public BeblueSaleInfo FinishSale { get; set; }
        public string SaleId { get; set; }
    }

    public class BeblueFinishSaleReceive
    {
        public string SaleId { get; set; }
        public string Status { get; set; }
    }
}
