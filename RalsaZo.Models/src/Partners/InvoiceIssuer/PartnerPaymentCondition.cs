namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Installment terms; a cash payment uses 0 installments.
    /// </summary>
    public class PartnerPaymentCondition
    {
        /// <summary>
        /// ID numérico da condição de pagamento. Formato -> Boleto 1: 1 | Boleto 2: 2.
        /// </summary>
        public string PaymentConditionLegacyCode { get; set; }
        /// <summary>
        /// Nome do Meio de Transação Aceito Pelo Evento (MasterCard, Visa, Boleto 30, BRADESCO, ITAÚ)
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Qunatidade de Parcelas na Transação Caso Seja Cartão de Crédito (Por Convenção de Moldura IATA, Caso Pagamento Seja Avista Preencher Com 0). Caso Seja Boleto, Será Para de Duplicadas!
        /// </summary>
        public int Installments { get; set; }
        /// <summary>
        /// Dias de Espera Para Realizar o Pagamento Quando Boleto, Ou Da Data da Transação Para Crédito.
        /// </summary>
        public int DaysFirstInterval { get; set; }
        /// <summary>
        /// Intervalo de Dias Entre As Parcelas Caso Seja Caso Crédito ou de Duplicatas Caso Seja Boleto.
        /// </summary>
        public int DaysInterval { get; set; }
    }
}
