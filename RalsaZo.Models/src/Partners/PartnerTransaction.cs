/*
 * Records one partner transaction and links it to local records through nullable keys for a
 * sale-order payment, POS installment, work-order installment and coupon. Payment and cancellation
 * are separate flags, the raw partner reply is kept in JsonResponse, and PartnerTransactionEx adds
 * an InstallId.
 */
namespace RalsaZo.Models.Partners
{
    public class PartnerTransaction
    {
        public int PartnerTransactionID { get; set; }
        public PartnersEnum PartnerID { get; set; }
        public string TransactionID { get; set; }
        public string ExternalReference { get; set; }
        public int? SaleOrderPaymentID { get; set; }
        public long? PosInstallmentID { get; set; }
        public int? WorkOrderInstallmentID { get; set; }
        public string PaymentExternalCode { get; set; }
        public bool IsPayed { get; set; }
        public bool IsCanceled { get; set; }
        public string PosTransactionID { get; set; }
        public string QRCode { get; set; }
        public string CancellationID { get; set; }
        public long? CouponID { get; set; }
        public string Document { get; set; }
        public virtual string JsonResponse { get; set; }
        public string TransactionCpfCnpj { get; set; }
        public PartnerTransactionType? TransactionType { get; set; }
    }//PartnerTransaction

    public class PartnerTransactionEx : PartnerTransaction
    {
        public int InstallId { get; set; }
    }
}
