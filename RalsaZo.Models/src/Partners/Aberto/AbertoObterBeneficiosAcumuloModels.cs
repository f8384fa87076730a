/*
 * Response shapes returned by the Aberto partner, along with Benefit, Campaign, Sale and
 * PaymentsAberto, which the request models also use. A rescue response carries a list of Benefit
 * entries, and each entry can point to its promotion through Sale and to its campaigns. Reversal
 * and accumulation responses carry the same identifier fields as the requests.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Aberto
{
    public class AccumulationResponse
    {
        public string partnerTransactionId { get; set; }
        public string merchantId { get; set; }
        public string merchantTransactionId { get; set; }
        public string operationTypeId { get; set; }
        public string checkoutId { get; set; }
        public string clientIdentifierTypeId { get; set; }
        public string clientId { get; set; }
        /// <summary>
        /// Campaigns come back as plain int ids here, while requests send full Campaign objects
        /// with id and name.
        /// </summary>
        public List<int> campaigns { get; set; }
        public List<ItemAberto> items { get; set; }
        public List<PaymentsAberto> payments { get; set; }
        public AttributeBenefit[] attributes { get; set; }
    }

    public class RescueBenefitResponse
    {
        public string transactionId { get; set; }
        public string partnerTransactionId { get; set; }
        public string merchantId { get; set; }
        public string merchantTransactionId { get; set; }
        /// <summary>
        /// A string here but an int in ReversalResponse, so code that reads both needs a conversion
        /// before it can use one status check.
        /// </summary>
        public string returnStatusId { get; set; }
        public string message { get; set; }
        public string formattedMessage { get; set; }
        public List<Benefit> benefits { get; set; }
        /// <summary>
        /// These totals are float while request amounts are decimal. C# has no implicit conversion
        /// between the two, so comparing them needs an explicit cast, and float keeps only about
        /// seven significant digits.
        /// </summary>
        public float totalOfBenefits { get; set; }
        public float totalOfElegibleProducts { get; set; }
        public float minimumCardPayment { get; set; }

    }

    public class ReversalResponse
    {
        public string transactionId { get; set; }
        public string partnerTransactionId { get; set; }
        public string merchantId { get; set; }
        public string merchantTransactionId { get; set; }
        public int returnStatusId { get; set; }
        public string message { get; set; }
        public string formattedMessage { get; set; }
    }

    public class Benefit
    {
        public string benefitId { get; set; }
        public int productIdentifierTypeId { get; set; }
        public string productCode { get; set; }
        public int benefitTypeId { get; set; }
        public float benefitValue { get; set; }
        public float benefitQuantity { get; set; }
        public float pointsValue { get; set; }
        public string promotionalCode { get; set; }
        public List<AttributeBenefit> attributes { get; set; }
        public Sale sale { get; set; }
        /// <summary>
        /// Singular name, but it holds a list of Campaign objects.
        /// </summary>
        public List<Campaign> campaign { get; set; }
        public int benefitGivenBy { get; set; }
        public string payingCompanyId { get; set; }
        public string promotionalCodeType { get; set; }

    }

    public class Campaign
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// This Sale is the partner's promotion description, unrelated to the RalsaZo.Models.Sales
    /// namespace.
    /// </summary>
    public class Sale
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }

    public class PaymentsAberto
    {
        public string paymentType { get; set; }
        /// <summary>
        /// A decimal, matching AccumulationRequest.purchaseAmount.
        /// </summary>
        public decimal paymentValue { get; set; }
        public string cardBin { get; set; }
        public int entryMode { get; set; }
    }
}
