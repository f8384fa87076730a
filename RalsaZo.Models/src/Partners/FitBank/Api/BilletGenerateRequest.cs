/*
 * Extends BaseApiRequest with the data for one billet: customer and supplier contact strings, a
 * postal address, MailToSend and PhoneToSend targets, amounts and rates, a Products list of
 * FitBank.BilletProduct, and Tags. Method, PartnerId and BusinessUnitId still come from the
 * inherited FillBaseInfo.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletGenerateRequest : BaseApiRequest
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
        /// <summary>
        /// DueDate and FineDate are strings, so whoever fills them sets their format; this class
        /// does not.
        /// </summary>
        public string DueDate { get; set; }
        /// <summary>
        /// TotalValue is not computed from Products; the two are set independently.
        /// </summary>
        public decimal TotalValue { get; set; }
        public string Comments { get; set; }
        public List<RalsaZo.Models.Partners.FitBank.BilletProduct> Products { get; set; }
        public int RateValue { get; set; }
        public int RateSent { get; set; }
        public List<string> Tags { get; set; }
        public string FineDate { get; set; }
        public decimal FinePercent { get; set; }
    }
}
