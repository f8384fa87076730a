/*
 * Shapes for Dotz billing files, balances and purchases. The aliases at the top pull three types
 * from the SuperTroco models, so status and payment values share one definition across both
 * partners. Purchases are written with PurchasesPostRequest and read back in pages of
 * PurchasesGetResponse. PurchaseGetResponse wraps such a page with the partner's name, legal
 * document and contract ID.
 */
using PaymentType = RalsaZo.Models.Partners.SuperTroco.PaymentType;
using EPurchaseStatus = RalsaZo.Models.Partners.SuperTroco.EPurchaseStatus;
using BillingFileStatus = RalsaZo.Models.Partners.SuperTroco.BillingFileStatus;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Dotz
{
    #region CRUD do File

    /// <summary>
    /// Asks for a billing file covering a date range for one sponsor. The dates travel as strings,
    /// so the caller sets their format.
    /// </summary>
    public class BillingFilePostRequest
    {
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string sponsorId { get; set; }
        public int sequence { get; set; }
    }

    public class BillingFilePostResponse
    {
        public string fileId { get; set; }
        public string sponsorId { get; set; }
    }

    public class BillingFileGetResponse
    {
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string sponsorId { get; set; }
        /// <summary>
        /// Named squence, unlike sequence in the post request, so the two shapes use different JSON
        /// keys.
        /// </summary>
        public int squence { get; set; }
        public BillingFileStatus status { get; set; }
        public string messageIfError { get; set; }
    }
    public class BillingFileGetResponsePaginationResponse
    {
        public int _pageSize { get; set; }
        public int _page { get; set; }
        public int _total { get; set; }
        /// <summary>
        /// Holds a single BillingFileGetResponse, not a list as in the purchase pagination below.
        /// </summary>
        public BillingFileGetResponse items { get; set; }
    }
    #endregion

    #region Balance
    /// <summary>
    /// A user balance together with the holder's full name; BalanceResponse below carries the
    /// balance alone.
    /// </summary>
    public class UserBalanceResponse
    {
        public int balance { get; set; }
        public string fullName { get; set; }
    }

    public class BalanceResponse
    {
        public int balance { get; set; }
    }
    #endregion

    #region Purchase

    /// <summary>
    /// One purchased line. Quantity and prices are doubles, so sums can carry binary rounding
    /// error, while points are whole numbers.
    /// </summary>
    public class ItemView
    {
        public string sku { get; set; }
        public string ean { get; set; }
        public double quantity { get; set; }
        public double unitPrice { get; set; }
        public double itemPrice { get; set; }
        public string supplierIdentification { get; set; }
        public string name { get; set; }
        public double discount { get; set; }
        public string offerCode { get; set; }
        public int points { get; set; }
        public string updateTransactionDate { get; set; }
        public string lastDateSync { get; set; }
    }

    /// <summary>
    /// A payment as read back, with the SuperTroco payment type and legacy transaction fields.
    /// PurchasePaymentsView is the slimmer shape sent when posting.
    /// </summary>
    public class PurchasePayments
    {
        public PaymentType paymentType { get; set; }
        public string bin { get; set; }
        public double amount { get; set; }
        public string offerCode { get; set; }
        public int points { get; set; }
        public string legacyTransactionId { get; set; }
        public int legacyTransactionStatus { get; set; }
    }

    public class PurchasesGetResponse
    {
        public string locator { get; set; }
        public string storeCode { get; set; }
        public string deviceCode { get; set; }
        public string purchaseDate { get; set; }
        public string memberIdentification { get; set; }
        public string employeeIdentification { get; set; }
        public List<ItemView> items { get; set; }
        public string transactionId { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Three separate point counts come back from the partner; nothing here derives totalPoints
        /// from the other two.
        /// </summary>
        public int points { get; set; }
        public int bonusPoints { get; set; }
        public int totalPoints { get; set; }
        public double purchaseValue { get; set; }
        public EPurchaseStatus status { get; set; }
        public string offerCode { get; set; }
        public string shopperIdentification { get; set; }
        public List<PurchasePayments> payments { get; set; }
    }

    public class PurchasesGetResponsePaginationResponse
    {
        public int _pageSize { get; set; }
        public int _page { get; set; }
        public int _total { get; set; }
        public List<PurchasesGetResponse> items { get; set; }
    }

    public class PurchasePaymentsView
    {
        public PaymentTypeView paymentType { get; set; }
        public string bin { get; set; }
        public double amount { get; set; }
    }

    /// <summary>
    /// Body for posting a purchase: store, device, order and shopper identifiers, item lines, total
    /// value and payments.
    /// </summary>
    public class PurchasesPostRequest
    {
        public string locator { get; set; }
        public string storeCode { get; set; }
        public string deviceCode { get; set; }
        public string purchaseOrder { get; set; }
        public string purchaseDate { get; set; }
        public string shopperIdentification { get; set; }
        /// <summary>
        /// Sent as-is with the purchase; this shape does no point calculation itself.
        /// </summary>
        public bool calculatePoints { get; set; }
        public List<ItemView> items { get; set; }
        public double purchaseValue { get; set; }
        public List<PurchasePaymentsView> payments { get; set; }
        public string offerCode { get; set; }
        public int points { get; set; }
    }

    public class PurchasesPostResponse
    {
        public string locator { get; set; }
        public string transactionId { get; set; }
        /// <summary>
        /// Hold identifier returned alongside the transaction ID.
        /// </summary>
        public string transactionHoldId { get; set; }
        public string memberIdentification { get; set; }
        public string description { get; set; }
        public int points { get; set; }
        public int bonusPoints { get; set; }
        public int totalPoints { get; set; }
        public double purchaseValue { get; set; }
    }

    public class PurchaseCashbackRequest
    {
        public string locator { get; set; }

        /// <summary>
        /// The balance travels as a string here, whereas the balance replies above use int.
        /// </summary>
        public string dotzBalance { get; set; }
    }


    /// <summary>
    /// Sales summary: a count of sales and their total value as a double.
    /// </summary>
    public class DotzPurchaseSale
    {
        public int TotalSales { get; set; }
        public double TotalSoldValue { get; set; }
    }


    public class PurchaseGetResponse
    {
        public PurchasesGetResponsePaginationResponse Purchases { get; set; }
        public string PartnerName { get; set; }
        public string PartnerLegalDocument { get; set; }
        public string PartnerContractId { get; set; }
    }




    #endregion
}
