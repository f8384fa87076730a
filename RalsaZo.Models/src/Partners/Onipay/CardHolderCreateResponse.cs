using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response for card holder creation
    /// </summary>
    public class CardHolderCreateResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>99: General server error</para>
        /// <para>111: Analyst already registered or unavailable</para>
        /// <para>121: Card holder already registered</para>
        /// <para>161: Invalid vat</para>
        /// <para>141: Merchant does not exist</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Cardholder gui
        /// </summary>
        public string cardHolderUUID { get; set; }

        /// <summary>
        /// Created cards
        /// </summary>
        public List<Card> cards { get; set; }

        /// <summary>
        /// Created proposals
        /// </summary>
        public List<Proposal> proposals { get; set; }

        /// <summary>
        /// Created product acquires
        /// </summary>
        public List<ProductAcquire> productAcquires { get; set; }

        /// <summary>
        /// By-marketplace type
        /// </summary>
        public List<InfoMessage> infoMessage { get; set; }

        /// <summary>
        /// Cardholder status
        /// </summary>
        public int statusId { get; set; }

        /// <summary>
        /// Cardholder state in the workflow
        /// </summary>
        public int workflowStateId { get; set; }

        /// <summary>
        /// Virtual accounts
        /// </summary>
        public List<DigitalAccount> digitalAccounts { get; set; }

        /// <summary>
        /// Toekn
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// Expiration date
        /// </summary>
        public string expireDate { get; set; }

        /// <summary>
        /// Created proposal UUID
        /// </summary>
        public string proposalUUID { get; set; }

        /// <summary>
        /// Proposal state in the workflow
        /// </summary>
        public int proposalWorkflowStateId { get; set; }
    }
}
