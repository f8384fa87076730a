/*
 * Holds the receipt of a paid slip: the bar code, beneficiary and payer details, the issuer bank,
 * the expiry, a transaction id, and the nominal, received, fine, discount and charges values.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class PaidBankSlip
    {
        public string barCode { get; set; }
        public string beneficiaryCnpjCpf { get; set; }
        public string beneficiaryFantasyName { get; set; }
        public string beneficiaryName { get; set; }
        public int chargesValue { get; set; }
        public int discountValue { get; set; }
        /// <summary>
        /// A plain DateTime, so a missing expiry binds to DateTime.MinValue.
        /// </summary>
        public DateTime expire { get; set; }
        public int fineValue { get; set; }
        public string ispbCode { get; set; }
        public string issuerBankCode { get; set; }
        public string issuerBankName { get; set; }
        public int nominalValue { get; set; }
        public string payerCnpjCpf { get; set; }
        public string payerName { get; set; }
        public int receivedValue { get; set; }
        public string transactionId { get; set; }
    }
}
