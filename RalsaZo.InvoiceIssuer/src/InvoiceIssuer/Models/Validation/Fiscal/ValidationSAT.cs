using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    /// <summary>
    /// Classe para validação dos dados antes de enviar para sefaz
    /// </summary>
    public class ValidationSAT : BaseValidation
    {
        /// <summary>
        /// Contrutor padrão
        /// </summary>
        /// <param name="invoice">Invoice a ser validada</param>
        public ValidationSAT(Invoice invoice) : base(invoice) { }
        
        #region [ BaseValidationSat ]

        /// <summary>
        /// Realiza a validação da invoice a ser consultada para cancelamento
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult Cancel()
        {
            // Every operation of this class returns the fresh result from the base class with no
            // messages, so these requests always pass.
            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada para enviar evento como carta de correção
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult Event()
        {
            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult Inquire()
        {
            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da consulta de status da invoice
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult InquireInvoice()
        {
            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da consulta de uma invoice
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult InquireSituation()
        {
            return this._validationResult;
        }
        
        /// <summary>
        /// Realiza a validação da invoice a ser consultada
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult Invoice()
        {
            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada pára pular uma invoice
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult SkipNumber()
        {
            return this._validationResult;
        }

        #endregion [ BaseValidationSat ]
    }
}
