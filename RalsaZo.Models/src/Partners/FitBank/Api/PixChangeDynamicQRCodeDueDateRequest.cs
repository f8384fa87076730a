/*
 * Request to change a due-date dynamic Pix QR code chosen by DocumentNumber. It resends the payer,
 * key, address, dates, amounts and additional data.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixChangeDynamicQRCodeDueDateRequest :BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string PayerRequest { get; set; }
        public string PayerTaxNumber { get; set; }
        public string PayerName { get; set; }
        /// <summary>
        /// Amounts here are int, unlike the decimal principal in the plain dynamic generate
        /// request.
        /// </summary>
        public int PrincipalValue { get; set; }
        public string PixKey { get; set; }
        public Address Address { get; set; }
        public string DueDate { get; set; }
        public string ExpirationDate { get; set; }
        public int RebateValue { get; set; }
        public int InterestValue { get; set; }
        public int FineValue { get; set; }
        public List<PixAdditionalData> AdditionalData { get; set; }
        public int DocumentNumber { get; set; }
    }
}
