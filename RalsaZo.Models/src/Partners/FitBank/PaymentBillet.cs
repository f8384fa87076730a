using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de pagamentos de Boletos
    /// </summary>
    public class PaymentBillet
    {
        /// <summary>
        /// Código de Barras
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Data de Vencimento
        /// </summary>
        public System.DateTime DueDate { get; set; }

        /// <summary>
        /// Data de Pagamento
        /// </summary>
        public System.DateTime PaymentDate { get; set; }

        /// <summary>
        /// Valor Nominal
        /// </summary>
        public decimal PrincipalValue { get; set; }

        /// <summary>
        /// Valor de Juros
        /// </summary>
        public decimal InterestValue { get; set; }

        /// <summary>
        /// Valor de Multa
        /// </summary>
        public decimal FineValue { get; set; }

        /// <summary>
        /// Valor Total
        /// </summary>
        public decimal TotalValue { get; set; }

        /// <summary>
        /// Valor de Desconto
        /// </summary>
        public decimal DiscountValue { get; set; }

        /// <summary>
        /// Valor Extra
        /// </summary>
        public decimal ExtraValue { get; set; }

        /// <summary>
        /// Valor do Pagamento
        /// </summary>
        public decimal PaymentValue { get; set; }

        /// <summary>
        /// Identificador do Status
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Identificador se o Pagamento Foi Autorizado
        /// </summary>
        public bool WasAuthorized { get; set; }

        /// <summary>
        /// Autenticação do Pagamento
        /// </summary>
        public string PaymentAuthentication { get; set; }

        /// <summary>
        /// Url para Link do Comprovante
        /// </summary>
        public string ReceiptUrl { get; set; }

        /// <summary>
        /// Mensagem de Retorno
        /// </summary>
        public string ReturnMessage { get; set; }

        /// <summary>
        /// Código de Retorno
        /// </summary>
        public string ReturnCode { get; set; }

        /// <summary>
        /// Mensagem de Erro de Retorno
        /// </summary>
        public string ReturnErrorMessage { get; set; }

        /// <summary>
        /// Código de Erro de Retorno
        /// </summary>
        public string ReturnErrorCode { get; set; }

        /// <summary>
        /// Nome do Banco Remetente
        /// </summary>
        public string SenderNameBank { get; set; }

        /// <summary>
        /// Código do Banco Remetente
        /// </summary>
        public string SenderCodeBank { get; set; }

        /// <summary>
        /// Agência Remetente
        /// </summary>
        public string SenderBranch { get; set; }

        /// <summary>
        /// Conta Remetente
        /// </summary>
        public string SenderAccount { get; set; }

        /// <summary>
        /// Dígito Remetente
        /// </summary>
        public string SenderAccountDigit { get; set; }

        /// <summary>
        /// Retornos
        /// </summary>
        public List<string> Returns { get; set; }

        /// <summary>
        /// Identificador do Protocolo
        /// </summary>
        public string ProtocolId { get; set; }

        /// <summary>
        /// Número do Documento
        /// </summary>
        public int DocumentNumber { get; set; }

        /// <summary>
        /// Creation moment of the payment record. Being a non-nullable DateTime, it holds
        /// DateTime.MinValue when the payload omits it, and an explicit null fails deserialization.
        /// Compare against MinValue before treating it as a real date or sorting on it.
        /// </summary>
        public System.DateTime CreationDate { get; set; }
        
        /// <summary>
        /// Free-form labels returned with the payment, in the same shape as PixInfo.Tags. The list
        /// is null, not empty, when the payload omits it, so iterate only after a null check.
        /// Duplicate labels are kept as received.
        /// </summary>
        public System.Collections.Generic.List<string> Tags { get; set; }

        /// <summary>
        /// Free-text description of the payment, taken as received with no length or content rule
        /// applied here. It may be null.
        /// </summary>
        public string Description { get; set; }
    }
}
