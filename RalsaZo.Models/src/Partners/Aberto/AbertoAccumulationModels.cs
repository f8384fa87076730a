/*
 * Request shapes for the Aberto partner, covering accumulation, benefit rescue, balance and
 * reversal, built from ItemAberto and the Campaign and PaymentsAberto types of this namespace.
 * Every member is a plain auto-property with no checks, so lists stay null until assigned and
 * decimal amounts default to zero.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Aberto
{
    /// <summary>
    /// Inside this namespace the name resolves to this class, not System.Attribute, even with using
    /// System; code importing both namespaces must qualify it. Its list is named value, while
    /// AttributeBenefit's is values, so the two serialize under different keys.
    /// </summary>
    public class Attribute
    {
        public string key { get; set; }
        public List<string> value { get; set; }
    }

    public class AccumulationRequest
    {
        public string partnerTransactionId { get; set; }
        public string merchantId { get; set; }
        public string merchantTransactionId { get; set; }
        public string operationTypeId { get; set; }
        public string clientId { get; set; }
        public string clientIdentifierTypeId { get; set; }
        public List<Campaign> campaigns { get; set; }
        public List<ItemAberto> items { get; set; }

        public decimal purchaseAmount { get; set; }
        public List<PaymentsAberto> payments { get; set; }
        /// <summary>
        /// An array of AttributeBenefit (key plus values), unlike ItemAberto.attributes, which is a
        /// list of Attribute.
        /// </summary>
        public AttributeBenefit[] attributes { get; set; }
    }

    public class RescueBenefitRequest
    {
        public string partnerTransactionId { get; set; }
        public string merchantId { get; set; }
        public string merchantTransactionId { get; set; }
        public string operationTypeId { get; set; }
        public string checkoutId { get; set; }
        public string clientIdentifierTypeId { get; set; }
        public string clientId { get; set; }
        public List<Campaign> campaigns { get; set; }
        public List<ItemAberto> items { get; set; }
        public List<PaymentsAberto> payments { get; set; }

    }

    public class BalanceAvailableRequest
    {
        public string providerId { get; set; }
        public string participantIdentifier { get; set; }

    }

    public class ReversalRequest
    {
        public string partnerTransactionId { get; set; }
        public string merchantId { get; set; }
        public string merchantTransactionId { get; set; }
        public string transactionId { get; set; }
        /// <summary>
        /// An int here, while the other Aberto requests carry operationTypeId as a string, so it
        /// serializes as a number.
        /// </summary>
        public int operationTypeId { get; set; }
        public List<ItemAberto> items { get; set; }
    }

    public class ItemAberto
    {
        public int productIdentifierTypeId { get; set; }
        public string productCode { get; set; }
        public decimal quantity { get; set; }
        public decimal unitaryValue { get; set; }
        public string description { get; set; }

        public List<Attribute> attributes { get; set; }
    }

    public class AttributeBenefit
    {
        public string key { get; set; }
        public List<string> values { get; set; }
    }
}
