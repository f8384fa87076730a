using System;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Cardholder search request
    /// </summary>
    public class CardHolderSearchRequest
    {
        /// <summary>
        /// Cardholder vat number
        /// </summary>
        public string vatNumber { get; set; }

        /// <summary>
        /// Erp unique number
        /// </summary>
        public string erpUniqueId { get; set; }

        /// <summary>
        /// Cardholder search request constructor
        /// </summary>
        /// <param name="installID">Installation id</param>
        /// <param name="clientID">Cient id</param>
        /// <param name="vatNumber">Cardholder vat number</param>
        public CardHolderSearchRequest(int installID, int clientID, string vatNumber)
        {
            // The key is built from the two ids. For example, installID 12 and clientID 345 give
            // "FENNOVIO-12-345". The same pair always gives the same key.
            erpUniqueId = String.Format("FENNOVIO-{0}-{1}", installID.ToString(), clientID.ToString());
            this.vatNumber = vatNumber;
        }
    }
}
