namespace RalsaZo.Models.Partners.FitBank.Api
{
    /// <summary>
    /// The account fields here are strings, unlike the object-typed fields in WebhookUpdateAccount.
    /// </summary>
    public class WebhookUpdateCloseAccount : WebhookRequest
    {
        /// <summary>
        /// Condição da Solicitação de Encerramento —  BCB
        /// Default
        /// 1 — Pendente
        /// 2 — Realizada
        /// 3 — Não realizada
        /// </summary>
        public int CloseAccountInformationStatus { get; set; }

        /// <summary>
        /// Observação / justificativa sobre a solicitação de encerramento
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Código do banco
        /// </summary>
        public string Bank { get; set; }

        /// <summary>
        /// Número da Conta de Pagamento
        /// </summary>
        public string BankAccount { get; set; }

        /// <summary>
        /// Número da Agência
        /// </summary>
        public string BankBranch { get; set; }

        /// <summary>
        /// Dígito da Conta de Pagamento
        /// </summary>
        public string BankAccountDigit { get; set; }

        /// <summary>
        /// Nome titular da conta
        /// </summary>
        public string AccountKey { get; set; }
    }
}
