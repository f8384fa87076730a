using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco
{
    /// <summary>
    /// Request-side payment entry using PaymentTypeView, without the offer and points fields of
    /// PurchasePayments.
    /// </summary>
    public class PurchasePaymentsView
    {
        /// <summary>
        /// Payment Type, Enum -> CREDITCARD, DEBITCARD, FOODVOUCHER, MEALVOUCHER, BALANCE, INSTORECREDIT, EWALLET, GIFT
        /// </summary>
        public PaymentTypeView paymentType { get; set; }

        /// <summary>
        /// First 6 digits of the payment card
        /// </summary>
        public string bin { get; set; }

        /// <summary>
        /// Amount of transaction value that uses this payment
        /// </summary>
        public double amount { get; set; }
    }

    /// <summary>
    /// purchaseValue should match the sum of payments[].amount, for example 10.00 + 5.00 = 15.00;
    /// nothing here checks it.
    /// </summary>
    public class PurchasesPostRequest
    {
        /// <summary>
        /// SuperTroco operation identification
        /// </summary>
        public string locator { get; set; }

        /// <summary>
        /// Store trade identification
        /// </summary>
        public string storeCode { get; set; }

        /// <summary>
        /// Device Serial Number
        /// </summary>
        public string deviceCode { get; set; }

        /// <summary>
        /// Operator identification number
        /// </summary>
        public string purchaseOrder { get; set; }

        /// <summary>
        /// date and time in ISO 8601 format yyyy-MM-ddTHH:mm:ssZ (2011-12-03T10:15:30Z)
        /// </summary>
        public string purchaseDate { get; set; }

        /// <summary>
        /// Operator identification number
        /// </summary>
        public string shopperIdentification { get; set; }

        /// <summary>
        /// If true, the API will calculate the points to this transaction
        /// </summary>
        public bool calculatePoints { get; set; }

        /// <summary>
        /// Items
        /// </summary>
        public List<ItemView> items { get; set; }

        /// <summary>
        /// Total amount of the transaction <br>
        /// When calculatePoints is TRUE, this amount will be used to calculate the points
        /// </summary>
        public double purchaseValue { get; set; }

        /// <summary>
        /// Payments
        /// </summary>
        public List<PurchasePaymentsView> payments { get; set; }

        /// <summary>
        /// Code to identify a commercial offer / offer ID
        /// </summary>
        public string offerCode { get; set; }

        /// <summary>
        /// points gained
        /// </summary>
        public int points { get; set; }

        /// <summary>
        /// balance used by the customer
        /// </summary>
        public decimal credits { get; set; }
    }

    public class PurchasesPostResponse
    {
        /// <summary>
        /// SuperTroco operation identification
        /// </summary>
        public string locator { get; set; }

        /// <summary>
        /// SuperTroco transaction identification
        /// </summary>
        public string transactionId { get; set; }

        /// <summary>
        /// SuperTroco transaction identification to be removed in case of cancelation
        /// </summary>
        public string transactionHoldId { get; set; }

        /// <summary>
        /// Member Identification number informed
        /// </summary>
        public string memberIdentification { get; set; }

        /// <summary>
        /// SuperTroco transaction description
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// Points received
        /// </summary>
        public int points { get; set; }

        /// <summary>
        ///	Bonus points earned
        /// </summary>
        public int bonusPoints { get; set; }

        /// <summary>
        /// TOtal Points at the operation
        /// </summary>
        public int totalPoints { get; set; }

        /// <summary>
        /// Total cashback discount for the transaction
        /// </summary>
        public double purchaseValue { get; set; }
    }
}
