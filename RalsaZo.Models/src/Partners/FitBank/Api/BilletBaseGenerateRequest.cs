/*
 * Shared request for generating a billet. It carries the customer, supplier, address, delivery
 * contacts, products, due date and total, plus fine, interest, discount and rebate terms. The
 * recurrence request inherits every field.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletBaseGenerateRequest : BaseApiRequest
    {
        public int MktPlaceId { get; set; }
        public int GroupTemplate { get; set; }
        public string CustomerName { get; set; }
        public string CustomerTaxNumber { get; set; }
        public string CustomerMail { get; set; }
        public string CustomerPhone { get; set; }
        public string SupplierTaxNumber { get; set; }
        public string SupplierFullName { get; set; }
        public string SupplierTradingName { get; set; }
        public string SupplierLegalName { get; set; }
        public string SupplierMail { get; set; }
        public string SupplierPhone { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string MailToSend { get; set; }
        public string PhoneToSend { get; set; }
        public string ExternalNumber { get; set; }
        public string Identifier { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Left null unless the caller sets it, because no default list is created here.
        /// </summary>
        public List<BilletProduct> Products { get; set; }
        /// <summary>
        /// Dates in this model are plain strings, so no format is checked here, and callers must
        /// supply the form the receiver expects.
        /// </summary>
        public string DueDate { get; set; }
        public decimal TotalValue { get; set; }
        public string FineDate { get; set; }
        /// <summary>
        /// These terms are nullable, so an omitted fine, interest, discount or rebate stays null
        /// instead of becoming zero as TotalValue would.
        /// </summary>
        public decimal? FinePercent { get; set; }
        public decimal? InterestValue { get; set; }
        public string DiscountDate { get; set; }
        public decimal? DiscountValue { get; set; }
        public decimal? RebateValue { get; set; }
    }
}
