/*
 * Checks invoice data before each NFSe operation and returns the failures collected in the
 * inherited _validationResult. Issuing checks the issuer and the optional taker. Inquiry, invoice
 * inquiry and cancellation check the issuer with the invoice number and series. Skipping numbers,
 * events and situation inquiry throw NotSupportedException. Each Validate helper is virtual, so a
 * subclass can replace one check without touching the operations that call it.
 */
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal.NFSe
{
    public class BHISS : BaseValidation
    {
        public BHISS(Invoice invoice) : base(invoice)
        {
        }

        public override ValidationResult Invoice()
        {
            ValidateCompany();
            ValidateBilling();
            return _validationResult;
        }

        public override ValidationResult Inquire()
        {
            ValidateCompany();
            ValidateInvoiceKey();

            return _validationResult;
        }

        public override ValidationResult InquireInvoice()
        {
            ValidateCompany();
            ValidateInvoiceKey();

            return _validationResult;
        }

        public override ValidationResult SkipNumber() { throw new System.NotSupportedException(); }

        public override ValidationResult Event() { throw new System.NotSupportedException(); }

        public override ValidationResult InquireSituation() { throw new System.NotSupportedException(); }

        public override ValidationResult Cancel()
        {
            ValidateCompany();
            ValidateInvoiceKey();

            return _validationResult;
        }


        /// <summary>
        /// Cnpj may hold a CNPJ or a CPF, so an invalid message is added only when a non-empty
        /// value passes neither check. Returning right after the null assertion stops the Cnpj and
        /// Im reads from dereferencing a missing Company.
        /// </summary>
        protected virtual void ValidateCompany()
        {
            _validationResult.AssertArgumentNotNull(_invoice.Company, "Informações do emitente obrigatório");
            if (_invoice.Company == null)
                return;
            _validationResult.AssertArgumentNotNullEmpty(_invoice.Company.Cnpj, "Documento CNPJ/CPF do emitente obrigatório");
            if (!string.IsNullOrEmpty(_invoice.Company.Cnpj)
                && !_invoice.Company.Cnpj.IsCnpj() && !_invoice.Company.Cnpj.IsCpf())
                _validationResult.AddMessage("Documento CNPJ/CPF do emitente inválido");
            _validationResult.AssertArgumentNotNullEmpty(_invoice.Company.Im, "Inscrição Municipal obrigatório");
        }

        /// <summary>
        /// The taker may be left out entirely: a null PersonInvoice, or one with both documents
        /// empty, is accepted. Otherwise every document that is filled is validated separately, so
        /// both can be reported.
        /// </summary>
        protected virtual void ValidateBilling()
        {
            if (_invoice.PersonInvoice == null
                || (string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) && string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf)))
                return;
            if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj))
            {
                _validationResult.AssertArgumentFalse(!_invoice.PersonInvoice.Cnpj.IsCnpj(),
                    "CNPJ do tomador informado é inválido");
            }

            if (!string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf))
            {
                _validationResult.AssertArgumentFalse(!_invoice.PersonInvoice.Cpf.IsCpf(),
                    "CPF do tomador informado é inválido");
            }
        }

        /// <summary>
        /// The number must be above zero when present. The series must parse to an integer between
        /// 0 and 889 inclusive: "5" passes, "-1" or "900" fail. A null or empty series skips the
        /// range test.
        /// </summary>
        protected virtual void ValidateInvoiceKey()
        {
            _validationResult.AssertArgumentNotNull(_invoice.InvoiceNumber, "Número da NFe obrigatório para geração da chave");
            if (_invoice.InvoiceNumber.HasValue)
                _validationResult.AssertArgumentTrue(_invoice.InvoiceNumber.GetValueOrDefault(0) > 0L, "Número do Documento Fiscal inválido");
            _validationResult.AssertArgumentNotNull(_invoice.InvoiceSerie, "Série da NFe obrigatório para geração da chave");
            if (!string.IsNullOrEmpty(_invoice.InvoiceSerie))
                _validationResult.AssertArgumentTrue(int.TryParse(_invoice.InvoiceSerie, out int serie) && serie <= 889 && serie >= 0);
        }
    }
}
