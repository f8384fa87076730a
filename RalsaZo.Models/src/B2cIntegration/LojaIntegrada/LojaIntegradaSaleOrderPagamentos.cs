/*
 * One payment of an order: amount paid as a string, payment type, id, and nested installment and
 * payment-method objects.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderPagamentos
    {
        public string valor_pago { get; set; }
        public string pagamento_tipo { get; set; }
        public int id { get; set; }
        public LojaIntegradaSaleOrderParcelamento parcelamento { get; set; }
        public LojaIntegradaSaleOrderFormaPagamento forma_pagamento { get; set; }
    }
}
