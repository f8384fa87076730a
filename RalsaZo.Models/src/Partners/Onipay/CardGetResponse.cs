using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response card request
    /// </summary>
    public class CardGetResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>99: Internal server error</para>
        /// <para>701: Transaction does not exist</para>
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
        /// <para>3: Accepted</para>
        /// <para>4: Rejected</para>
        /// <para>95: Pre-Authorization fetched</para>
        /// <para>96: Completamento eseguito</para>
        /// <para>98: Annullamento eseguito</para>
        /// <para>7: Refund</para>
        /// <para>8: Reverse</para>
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
        /// /Number of installments
        /// </summary>
        public int installments { get; set; }

        /// <summary>
        /// Merchant UUID
        /// </summary>
        public string merchantUUID { get; set; }

        /// <summary>
        /// Gateway UUID
        /// </summary>
        public string gatewayUUID { get; set; }

        /// <summary>
        /// Point of Service Data
        /// </summary>
        public string pdv { get; set; }

        /// <summary>
        /// Transaction mount
        /// </summary>
        public int amount { get; set; }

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
