using System;
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookUpdateAccount : WebhookRequest
    {
        /// <summary>
        /// Id do parceiro na FitBank
        /// </summary>
        public int PartnerId { get; set; }

        /// <summary>
        /// CPF/CNPJ do correntista
        /// </summary>
        public string TaxNumber { get; set; }

        /// <summary>
        /// Data do pedido de abertura
        /// </summary>
        public DateTime SendDate { get; set; }

        /// <summary>
        /// Condição da Conta - BCB
        /// </summary>
        public int AccountConditionType { get; set; }

        /// <summary>
        /// Data de Abertura da Conta
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Situação da Conta
        /// </summary>
        public int AccountStatus { get; set; }

        /// <summary>
        /// Código do Banco
        /// </summary>
        public object Bank { get; set; }

        /// <summary>
        /// Código da Agência
        /// </summary>
        public object BankBranch { get; set; }

        /// <summary>
        /// Número da Conta de Pagamento
        /// </summary>
        public object BankAccount { get; set; }

        /// <summary>
        /// Digito da Conta de Pagamento
        /// </summary>
        public object BankAccountDigit { get; set; }

        /// <summary>
        ///	Nome titular da conta
        /// </summary>
        public string AccountKey { get; set; }

        /// <summary>
        /// Dados Conta SPB
        /// </summary>
        public SbpAccount SpbAccount { get; set; }

        /// <summary>
        /// Nome titular da conta
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// The class is named SbpAccount while the property holding it is SpbAccount; rename only with
    /// both in step.
    /// </summary>
    public class SbpAccount
    {
        /// <summary>
        /// Código do banco SPB
        /// </summary>
        public string Bank { get; set; }

        /// <summary>
        /// Código da Agência SPB
        /// </summary>
        public string BankBranch { get; set; }

        /// <summary>
        /// Número da Conta SPB
        /// </summary>
        public string BankAccount { get; set; }

        /// <summary>
        /// Dígito da Conta SPB
        /// </summary>
        public string BankAccountDigit { get; set; }
    }
}
