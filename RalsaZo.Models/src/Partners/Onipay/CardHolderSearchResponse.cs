using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Carholder search response
    /// </summary>
    public class CardHolderSearchResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>138: Cardholder not found</para>
        /// <para>161: Invalid VAT number</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Cardholder data
        /// </summary>
        public CardHolder cardHolder { get; set; }

        /// <summary>
        /// Secondary cardholder data
        /// </summary>
        public List<CardHolder> extraCardHolders { get; set; }

        /// <summary>
        /// Credit cards
        /// </summary>
        public List<Card> cards { get; set; }

        /// <summary>
        /// Analyst attendance
        /// </summary>
        public List<Proposal> proposals { get; set; }

        /// <summary>
        /// Product acquire
        /// </summary>
        public List<ProductAcquire> productAcquires { get; set; }

        /// <summary>
        /// Marketplace-type messages
        /// </summary>
        public List<InfoMessage> infoMessage { get; set; }

        /// <summary>
        /// Future statement
        /// </summary>
        public FutureStatement futureStatement { get; set; }

        /// <summary>
        /// Debts
        /// </summary>
        public List<DebtDeal> debtDeals { get; set; }

        /// <summary>
        /// Virtual account
        /// </summary>
        public List<DigitalAccount> digitalAccounts { get; set; }
    }
}
