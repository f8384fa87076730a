
/*
 * Welvanor partner transaction that also holds certificate info. Its constructor sets the partner
 * to Welvanor and stores the order number as the transaction ID text.
 */
namespace RalsaZo.Models.Partners.Welvanor
{
    public class UpstoreBaseData : PartnerTransaction
    {
        public CertificateInfo CertificateInfo { get; set; }

        public UpstoreBaseData(int upstoreOrderId)
        {
            PartnerID = PartnersEnum.Welvanor;
            TransactionID = upstoreOrderId.ToString();
        }
    }
}
