namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// Holds only a message and beneficiary identity, without amount or limit fields.
    /// </summary>
    public class WebhookPaymentOrderLimitUpdate : WebhookRequest
    {
        /// <summary>
        /// Mensagem parametrizável
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Número de identificação, equivalente ao BoletoDocumentNumber do parceiro de cobrança
        /// </summary>
        public int DocumentNumberId { get; set; }

        /// <summary>
        /// Nome do beneficiário
        /// </summary>
        public string BeneficiaryName { get; set; }

        /// <summary>
        /// CPF/CNPJ do beneficiário
        /// </summary>
        public string BeneficiaryTaxNumber { get; set; }
    }
}
