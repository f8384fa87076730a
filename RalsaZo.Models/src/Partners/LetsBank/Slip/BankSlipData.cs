/*
 * Holds what a bank slip lookup returns: the amounts with discount, fine and interest,
 * beneficiary, payer and issuer bank details, the codes, limits and payment rules. Every amount is
 * a decimal, so the cents are kept. minAmount and maxAmount sit beside the parcialPaymentAllowed
 * and alterTotalAmountAllowed flags.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class BankSlipData
    {
        public bool alterTotalAmountAllowed { get; set; }
        public decimal amount { get; set; }
        public string barCode { get; set; }
        public string beneficiaryCnpjCpf { get; set; }
        public string beneficiaryCorporateName { get; set; }
        public string beneficiaryName { get; set; }
        public string digitableLine { get; set; }
        public decimal discount { get; set; }
        public DateTime expiryLimit { get; set; }
        public decimal fine { get; set; }
        public decimal interest { get; set; }
        public string ispbCode { get; set; }
        public string issuerBankCode { get; set; }
        public string issuerBankName { get; set; }
        public decimal maxAmount { get; set; }
        public decimal minAmount { get; set; }
        public decimal paidAmount { get; set; }
        public bool parcialPaymentAllowed { get; set; }
        public string payerCnpjCpf { get; set; }
        public string payerName { get; set; }
        public DateTime paymentExpireLimit { get; set; }
        public decimal totalAmount { get; set; }
        public string typeAuthorizationReceiptDivergentValue { get; set; }
        public string typeDiversePayment { get; set; }
        /// <summary>
        /// A plain bool, so it reads false when it is absent.
        /// </summary>
        public bool validateDuplicity { get; set; }
    }
}
