using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Response to request for adding a credit card
    /// </summary>
    public class CardManagerAddResponse
    {
        /// <summary>
        /// <para>0: Success</para>
        /// <para>14: Field with error</para>
        /// <para>20: Order number already sent</para>
        /// <para>26: Credit card number of another cardholder</para>
        /// <para>54: Credit card validity date incorrect</para>
        /// <para>102: Type of credit card not permitted</para>
        /// <para>120: Market place not active</para>
        /// <para>132: Cardholder not found</para>
        /// <para>133: Credit card number of another cardholder</para>
        /// <para>134: Credit card template not found</para>
        /// <para>138: Cardholder not found</para>
        /// <para>701: Cardholder not found</para>
        /// <para>702: Merchant not registered</para>
        /// <para>999: Error saving data</para>
        /// </summary>
        public string responseCode { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string responseMessage { get; set; }

        /// <summary>
        /// Card UUID
        /// </summary>
        public string cardUUID { get; set; }

        /// <summary>
        /// <para>0: Not enrolled</para>
        /// <para>200: Enrolled</para>
        /// </summary>
        public int cardStatus { get; set; }

        /// <summary>
        /// Cardholder UUID
        /// </summary>
        public string cardHolderUUID { get; set; }

        /// <summary>
        /// <para>0: Cardholder not enrolled</para>
        /// <para>100: Enrolled cardholder</para>
        /// </summary>
        public int cardHolderStatus { get; set; }

        /// <summary>
        /// Marketpalce-type message
        /// </summary>
        public List<InfoMessage> infoMessage { get; set; }
    }
}
