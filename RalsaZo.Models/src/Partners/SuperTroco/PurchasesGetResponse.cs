using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.SuperTroco
{
    /// <summary>
    /// Used both in purchase reads and in PurchasesPostRequest, so changing it affects both
    /// directions.
    /// </summary>
    public class ItemView
    {
        /// <summary>
        /// Item's unique code
        /// </summary>
        public string sku { get; set; }

        /// <summary>
        /// Item's EAN
        /// </summary>
        public string ean { get; set; }

        /// <summary>
        /// Item's quantity
        /// </summary>
        public double quantity { get; set; }

        /// <summary>
        /// Item's unit price
        /// </summary>
        public double unitPrice { get; set; }

        /// <summary>
        /// Item's total price
        /// </summary>
        public double itemPrice { get; set; }

        /// <summary>
        /// Supplier's tax id number
        /// </summary>
        public string supplierIdentification { get; set; }

        /// <summary>
        /// Item name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Item´s cashback total discount
        /// </summary>
        public double discount { get; set; }

        /// <summary>
        /// O código da oferta aplicada a esse item da compra
        /// </summary>
        public string offerCode { get; set; }

        /// <summary>
        /// O número de pontos desse item da compra
        /// </summary>
        public int points { get; set; }

        /// <summary>
        /// O momento em que a transação foi atualizada
        /// </summary>
        public string updateTransactionDate { get; set; }


        /// <summary>
        /// Stored as a string with no format fixed here.
        /// </summary>
        public string lastDateSync { get; set; }
    }

    /// <summary>
    /// Uses the PaymentType visible in this file's namespaces, not the Financial PaymentType used
    /// by AccountInformation.
    /// </summary>
    public class PurchasePayments
    {
        /// <summary>
        /// Payment Type, Enum -> CREDITCARD, DEBITCARD, FOODVOUCHER, MEALVOUCHER, BALANCE, INSTORECREDIT, EWALLET, GIFT
        /// </summary>
        public PaymentType paymentType { get; set; }

        /// <summary>
        /// First 6 digits of the payment card
        /// </summary>
        public string bin { get; set; }

        /// <summary>
        /// Amount of transaction value that uses this payment
        /// </summary>
        public double amount { get; set; }

        /// <summary>
        /// O código da oferta aplicada a esse item da compra
        /// </summary>
        public string offerCode { get; set; }

        /// <summary>
        /// O número de pontos desse item da compra
        /// </summary>
        public int points { get; set; }

        /// <summary>
        /// A legacy transaction id and an int status code carried with the payment.
        /// </summary>
        public string legacyTransactionId { get; set; }

        public int legacyTransactionStatus { get; set; }
    }

    /// <summary>
    /// One purchase as read back, carrying items and payments.
    /// </summary>
    public class PurchasesGetResponse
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
        /// date and time in ISO 8601 format yyyy-MM-ddTHH:mm:ssZ (2011-12-03T10:15:30Z)
        /// </summary>
        public string purchaseDate { get; set; }

        /// <summary>
        /// Member Identification number informed
        /// </summary>
        public string memberIdentification { get; set; }

        /// <summary>
        /// Operator identification number
        /// </summary>
        public string employeeIdentification { get; set; }

        /// <summary>
        /// Items
        /// </summary>
        public List<ItemView> items { get; set; }

        /// <summary>
        /// SuperTroco transaction identification
        /// </summary>
        public string transactionId { get; set; }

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

        /// <summary>
        /// Estado do processamento da venda dos pontos
        /// </summary>
        public EPurchaseStatus status { get; set; }

        /// <summary>
        /// Oferta aplicada à compra pelo parceiro
        /// </summary>
        public string offerCode { get; set; }

        /// <summary>
        /// Shopper identification
        /// </summary>
        public string shopperIdentification { get; set; }

        /// <summary>
        /// Purchase payments
        /// </summary>
        public List<PurchasePayments> payments { get; set; }
    }

    /// <summary>
    /// items may be null when the JSON omits the key.
    /// </summary>
    public class PurchasesGetResponsePaginationResponse
    {
        public int _pageSize { get; set; }

        public int _page { get; set; }

        public int _total { get; set; }

        public List<PurchasesGetResponse> items { get; set; }
    }
}
