/*
 * Flat transaction request combining customer identity, billing and delivery addresses,
 * installment count, billet options, card fields, line items, a postback URL and an optional
 * coupon. Nullable dates and amounts stay null when not provided.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.PayFaster
{
    public class CreateTransactionRequest
    {
        public int PaymentTypeID { get; set; }
        public decimal TransactionValue { get; set; }
        public string TransactionApplicationGUID { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        /// <summary>
        /// True for an individual customer; the document number below is a plain string that
        /// nothing here checks against this flag.
        /// </summary>
        public bool CustomerIsIndividual { get; set; }
        public string CustomerDocumentNumber { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerMobile { get; set; }
        public System.DateTime? CustomerBirthday { get; set; }
        public string BillingAddressCountry { get; set; }
        public string BillingAddressState { get; set; }
        public string BillingAddressCity { get; set; }
        public string BillingAddressNeighborhood { get; set; }
        public string BillingAddressStreet { get; set; }
        public string BillingAddressStreetNumber { get; set; }
        public string BillingAddressComplement { get; set; }
        public string BillingAddressZipcode { get; set; }
        /// <summary>
        /// Delivery value and date are nullable, so a request without delivery can leave them null.
        /// </summary>
        public decimal? DeliveryValue { get; set; }
        public System.DateTime? DeliveryDate { get; set; }
        public string DeliveryAddressCountry { get; set; }
        public string DeliveryAddressState { get; set; }
        public string DeliveryAddressCity { get; set; }
        public string DeliveryAddressNeighborhood { get; set; }
        public string DeliveryAddressStreet { get; set; }
        public string DeliveryAddressStreetNumber { get; set; }
        public string DeliveryAddressComplement { get; set; }
        public string DeliveryAddressZipcode { get; set; }
        /// <summary>
        /// Installments is a non-nullable int, so it is 0 unless set.
        /// </summary>
        public int Installments { get; set; }
        public string BilletInstructions { get; set; }
        public System.DateTime? BilletExpirationDate { get; set; }
        public string CardHolderName { get; set; }
        public string CardExpirationDate { get; set; }
        public string CardNumber { get; set; }
        public string CardCvv { get; set; }
        public List<CreateTransactionItem> Items { get; set; }
        public string ApiUrlPostBack { get; set; }
        /// <summary>
        /// Coupon is null when none is given; its value and ID are both nullable.
        /// </summary>
        public Coupon Coupon { get; set; }
    }

    public class Coupon
    {
        public decimal? CouponValue { get; set; }
        public int? CouponID { get; set; }
    }
}
