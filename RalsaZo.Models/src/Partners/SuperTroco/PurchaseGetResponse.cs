/*
 * Purchase summaries. One class holds a sale count and total sold value. The other holds a page of
 * purchases tagged with the partner's name, legal document and contract id.
 */
namespace RalsaZo.Models.Partners.SuperTroco
{
    public class SuperTrocoPurchaseSale
    {
        public int TotalSales { get; set; }

        public double TotalSoldValue { get; set; }
    }

    public class PurchaseGetResponse
    {
        public PurchasesGetResponsePaginationResponse Purchases { get; set; }

        public string PartnerName { get; set; }

        public string PartnerLegalDocument { get; set; }

        public string PartnerContractId { get; set; }
    }
}
