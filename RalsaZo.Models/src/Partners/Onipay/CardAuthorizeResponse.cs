using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response to purchase request
    /// </summary>
    public class CardAuthorizeResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>1: Transaction rejected</para>
        /// <para>2: Critical error from gateway software execution</para>
        /// <para>3: Enrolled card, pending authorization</para>
        /// <para>10: HTTP to HTTPS error</para>
        /// <para>11: JSON in the wrong or badly formed format</para>
        /// <para>14: Missing mandatory fields or invalid values</para>
        /// <para>20: Incoherent value entered</para>
        /// <para>21: Error while processing</para>
        /// <para>22: Transaction blocked</para>
        /// <para>74: Missing mandatory fields</para>
        /// <para>99: Internal error</para>
        /// <para>120: Merchant not active</para>
        /// <para>133: Already processed transaction</para>
        /// <para>134: Issuer identification number not recognized</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Transaction token
        /// </summary>
        public string paymentToken { get; set; }

        /// <summary>
        /// <para>3: Approved</para>
        /// <para>4: Not Approved</para>
        /// <para>95: Pre-authorization</para>
        /// <para>96: Capture</para>
        /// <para>98: Cancelled</para>
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// <para>1: Authorization</para>
        /// <para>2: Credit</para>
        /// <para>12: Pre-Authorization</para>
        /// <para>13: Pre-Authorization-Confirmation</para>
        /// <para>21: Refund</para>
        /// <para>22: Reverse</para>
        /// </summary>
        public int transactionType { get; set; }

        /// <summary>
        /// Masked card number
        /// </summary>
        public string cardDisplayNumber { get; set; }

        /// <summary>
        /// Card scheme
        /// </summary>
        public string cardScheme { get; set; }

        /// <summary>
        /// <para>0: Accept</para>
        /// <para>1: Visa</para>
        /// <para>2: Master Card</para>
        /// <para>3: Amex</para>
        /// <para>4: Elo</para>
        /// <para>5: Discover</para>
        /// <para>6: Diners</para>
        /// <para>7: Hipercard</para>
        /// </summary>
        public string cardBrand { get; set; }

        /// <summary>
        /// Number of installments
        /// </summary>
        public int installments { get; set; }

        /// <summary>
        /// Merchant UUID
        /// </summary>
        public object merchantUUID { get; set; }

        /// <summary>
        /// Gateway UUID
        /// </summary>
        public object gatewayUUID { get; set; }

        /// <summary>
        /// Point of Service Data
        /// </summary>
        public object pdv { get; set; }

        /// <summary>
        /// Transaction mount
        /// </summary>
        public float amount { get; set; }

        /// <summary>
        /// Customer order number
        /// </summary>
        public string merchantOrderId { get; set; }

        /// <summary>
        /// Confirmations
        /// </summary>
        public List<Capture> captures { get; set; }

        /// <summary>
        /// Unautorizations
        /// </summary>
        public List<Reversal> reversals { get; set; }

        /// <summary>
        /// Recurrence data
        /// </summary>
        public Recurrence recurrence { get; set; }

        /// <summary>
        /// 3d Secure data
        /// </summary>
        public Threeds threeDS { get; set; }

    }
}
