namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// One payment of the invoice; either PaymentType or PaymentCondition is filled, depending on
    /// the partner.
    /// </summary>
    public class PartnerInvoiceTransaction
    {
        /// <summary>
        /// ID numérico do parceiro. Formato -> PayPal: 1 | MasterCard: 2 | Visa: 3.
        /// </summary>
        public string PaymentTypeLegacyCode { get; set; }
        /// <summary>
        /// ID numérico da condição de pagamento. Formato -> Boleto 1: 1 | Boleto 2: 2.
        /// </summary>
        public string PaymentConditionLegacyCode { get; set; }
        /// <summary>
        /// Valor da transação que Será Torada Como Validação Para o Pedido. Formato -> 0.00
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// Parcela de Referência Para Validar, Será Sempre 1, Ele Ajuda na Verificação da Transação Para a Parcela.
        /// </summary>
        public int Installment { get; set; }
        /// <summary>
        /// Objeto TEFData de dados sensíveis entre a comunicação com as APIs.
        /// </summary>
        public string TEFData { get; set; }
        /// <summary>
        /// Pode se passar diretamente as configurações de Cartão ou Outros.
        /// </summary>
        public PartnerPaymentType PaymentType { get; set; }
        /// <summary>
        /// Ou configurações de Condição de Pagamento. Dependendo dos Sistemas, Partners de Custom, Ele precisa de uma informação ou de outra.
        /// </summary>
        public PartnerPaymentCondition PaymentCondition { get; set; }
    }
}
