/*
 * Two shapes of a payment intention: the full one with amount, installments, cost payer, voucher
 * and print choices, and a query response carrying only the id, device, amount, description,
 * status and payment id.
 */
using System;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentIntention
    {
        public String Id { get; set; }
        public String DeviceId { get; set; }        
        public decimal Amount { get; set; }        
        public String Description { get; set; }
        public PaymentIntentionStatus Status { get; set; }
        /// <summary>
        /// Nullable, so an intention with no linked payment can keep null here.
        /// </summary>
        public long? PaymentId { get; set; }
        public PaymentTypeEnum PointPaymentType { get; set; }
        public int Installments { get; set; }
        public InstallmentCostPayer InstallmentCostPayer { get; set; }
        public VoucherType VoucherType { get; set; }
        public bool PrintOnTerminal { get; set; }
        public String COO { get; set; }
    }

    public class PaymentIntentionQueryResponse
    {
        public String Id { get; set; }
        public String DeviceId { get; set; }
        public decimal Amount { get; set; }
        public String Description { get; set; }
        public PaymentIntentionStatus Status { get; set; }
        public long? PaymentId { get; set; }
    }
}
