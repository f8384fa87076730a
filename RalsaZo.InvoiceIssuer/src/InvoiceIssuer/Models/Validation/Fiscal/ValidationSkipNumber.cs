using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    /// <summary>
    /// Classe para validação dos dados antes de enviar para sefaz
    /// </summary>
    public class ValidationSkipNumber
    {
        /// <summary>
        /// Propriedade privada para guardar o resultado da validação
        /// </summary>
        private ValidationResult _validationResult;

        /// <summary>
        /// Realiza a validação do objeto skipnumber
        /// </summary>
        public virtual ValidationResult Validation(SkipNumber skipNumber)
        {
            // A new result is made per call, so one instance can validate several objects in turn
            // without carrying messages over.
            this._validationResult = new ValidationResult();

            // The null check does not stop the next three calls, so a null skipNumber will throw
            // in ValidateEnvironment.
            this.ValidateSkipNumber(skipNumber);
            this.ValidateEnvironment(skipNumber);
            this.ValidateModel(skipNumber);
            this.ValidateLocation(skipNumber);

            // Identity checks must pass before the content checks run.
            if (!this._validationResult.isValid)
                return this._validationResult;

            this.ValidateCnpj(skipNumber);
            this.ValidateInvoiceSerie(skipNumber);
            this.ValidateRangeNumber(skipNumber);
            this.ValidateJustification(skipNumber);

            return this._validationResult;
        }

        #region [ Validations ]

        /// <summary>
        /// Realiza a validação do objeto skipnumber
        /// </summary>
        protected virtual void ValidateSkipNumber(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentNotNull(skipNumber, "Objeto skip number obrigatório");
        }

        /// <summary>
        /// Realiza validações sobre o ambiente
        /// </summary>
        protected virtual void ValidateEnvironment(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumEnvironment), skipNumber.Environment), "Ambiente inválido, favor especificar 1 para produção ou 2 para homologação");
        }

        /// <summary>
        /// Realiza a validação do modelo da invoice/nfe
        /// </summary>
        protected virtual void ValidateModel(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumInvoiceModel), skipNumber.InvoiceModel), "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");
        }

        /// <summary>
        /// Realiza as validações de localizações, passando por cidade e estado atualmente
        /// </summary>
        protected virtual void ValidateLocation(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumState), skipNumber.StateCode), "Código IBGE do estado inválido");
            // This only checks that the city code is positive. No per-city lookup is made, unlike
            // in NFSe.
            this._validationResult.AssertArgumentTrue(skipNumber.CityCode > 0, "Código IBGE da cidade inválido");
        }

        /// <summary>
        /// Realiza a validação da chave de identificação
        /// </summary>
        protected virtual void ValidateKey(SkipNumber skipNumber)
        {
            // This check and ValidateYear are not called by Validation.
            this._validationResult.AssertArgumentNotNullEmpty(skipNumber.Key, "Chave de identificação obrigatório");

            if (!String.IsNullOrEmpty(skipNumber.Key))
                this._validationResult.AssertArgumentRange(skipNumber.Key.Length, 41, 41, "Chave de identificação inválido");
        }

        /// <summary>
        /// Realiza a validação do ano da chave de identificação
        /// </summary>
        protected virtual void ValidateYear(SkipNumber skipNumber)
        {
            // The year must be exactly two characters; a null Year would throw.
            this._validationResult.AssertArgumentRange(skipNumber.Year.Length, 2, 2, "Ano inválido");
        }

        /// <summary>
        /// Realiza a validação do cnpj do emitente da invoice a ser cancelada
        /// </summary>
        protected virtual void ValidateCnpj(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentNotNullEmpty(skipNumber.Cnpj, "Cnpj/Cpj obrigatório");

            if (!String.IsNullOrEmpty(skipNumber.Cnpj))
                this._validationResult.AssertArgumentTrue(skipNumber.Cnpj.IsCnpj() || skipNumber.Cnpj.IsCpf(), "Cnpj/Cpf inválido");
        }

        /// <summary>
        /// Realiza a validação da série da invoice
        /// </summary>
        protected virtual void ValidateInvoiceSerie(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentNotNullEmpty(skipNumber.InvoiceSerie, "Número de série obrigatório");

            if (!String.IsNullOrEmpty(skipNumber.InvoiceSerie))
                this._validationResult.AssertArgumentRange(skipNumber.InvoiceSerie.Length, 1, 3, "Número de série inválido");
        }

        /// <summary>
        /// Realiza as validações sobre o range de número da invoice
        /// </summary>
        protected virtual void ValidateRangeNumber(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentNotNull(skipNumber.StartNumber, "Número iníncio obrigatório");
            this._validationResult.AssertArgumentNotNull(skipNumber.EndNumber, "Número final obrigatório");

            int startNumber = 0, endNumber = 0;

            // Thanks to the short-circuit, EndNumber is parsed only if StartNumber parses; on
            // failure both default to 0.
            bool convertIsSuccess = int.TryParse(skipNumber.StartNumber, out startNumber) && int.TryParse(skipNumber.EndNumber, out endNumber);

            this._validationResult.AssertArgumentTrue(convertIsSuccess, "Número início ou final inválidos");
            // When parsing failed both values stay 0, so this check passes and only the parse
            // message is recorded. Equal start and end, such as 5 and 5, voids a single number.
            this._validationResult.AssertArgumentTrue(startNumber <= endNumber, "Número início não pode ser maior que o final");
        }

        /// <summary>
        /// Realiza a validação da justificativa do skip
        /// </summary>
        protected virtual void ValidateJustification(SkipNumber skipNumber)
        {
            this._validationResult.AssertArgumentNotNullEmpty(skipNumber.Justification, "Justificativa obrigatório");
            // The justification must be 15 to 255 characters long. A null value gets both the
            // required message and this length message.
            this._validationResult.AssertArgumentLength(skipNumber.Justification, 15, 255, "A Justificativa deve conter entre 15 e 255 caracteres");
        }

        #endregion [ Validations ]
    }
}
