/*
 * Validates a Consult request in a fixed order and collects failures into a ValidationResult that
 * each Validation call creates anew. The protected checks write into that field, so they rely on
 * Validation having set it. The null check runs first and stops the run, since every later check
 * reads the consult's properties. Environment, model and state are checked together, and the
 * document-number check runs only when all of them passed. One call therefore reports either
 * structural errors or a number error, never both.
 */
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using System;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    public class ValidationConsult
    {
        private ValidationResult _validationResult;
        
        public virtual ValidationResult Validation(Consult consult) 
        {
            _validationResult = new ValidationResult();
            ValidateConsult(consult);
            if (consult == null)
            {
                return _validationResult;
            }
            ValidateEnvironment(consult);
            ValidateModel(consult);
            ValidateLocation(consult);
            if (!_validationResult.isValid) 
            {
                return _validationResult;
            }
            ValidateCnpj(consult);
            return _validationResult;
        }

        protected virtual void ValidateConsult(Consult consult) 
        {
            _validationResult.AssertArgumentNotNull(consult, "Objeto consult é obrigatório");
        }

        protected virtual void ValidateEnvironment(Consult consult) 
        {
            // Enum.IsDefined accepts only values declared in EnumEnvironment, so any other number
            // fails.
            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumEnvironment), consult.Environment), "Ambiente inválido, favor especificar 1 para produção ou 2 para homologação"); 
        }

        protected virtual void ValidateModel(Consult consult)
        {
            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumInvoiceModel), consult.InvoiceModel), "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");
        }

        protected virtual void ValidateLocation(Consult consult) 
        {
            _validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumState), consult.StateCode), "Código IBGE do estado inválido");
        }

        protected virtual void ValidateCnpj(Consult consult) 
        {
            _validationResult.AssertArgumentNotNullEmpty(consult.Cnpj, "Cnpj/Cpj obrigatório");
            // A null or empty value gets only the required-field message, because the format check
            // is skipped. A filled value passes when it is either a valid CNPJ or a valid CPF.
            if (!string.IsNullOrEmpty(consult.Cnpj))
            {
                _validationResult.AssertArgumentTrue((ValidationTools.IsCnpj(consult.Cnpj) || ValidationTools.IsCpf(consult.Cnpj)), "Cnpj/Cpf inválido");
            }
        }
    }
}
