/*
 * Reply to a transaction call: message, nullable status and transaction IDs, a billet URL and an
 * optional signature; lowercase names serialize unchanged.
 */
namespace RalsaZo.Models.PayFaster
{
    public class PayFasterResponse
    {
        public string message { get; set; }
        public int? transactionStatusId { get; set; }
        public int? transactionId { get; set; }
        public string billetUrl { get; set; }
        public PayFasterSignature signature { get; set; }
    }

    /// <summary>
    /// CreatedDate is a required DateTime while StartDate, EndDate and the gateway status ID are
    /// nullable.
    /// </summary>
    public class PayFasterSignature
    {        
        public int SignatureID { get; set; }
        public int SignaturePlanID { get; set; }
        public string GatewaySignatureID { get; set; }
        public int? GatewaySignatureStatusID { get; set; }
        public string GatewaySignatureStatusName { get; set; }
        public System.DateTime? StartDate { get; set; }
        public System.DateTime? EndDate { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public bool Active { get; set; }
        public string Postback_Url { get; set; }
        public string AplicationPostBackUrl { get; set; }
    }
}
