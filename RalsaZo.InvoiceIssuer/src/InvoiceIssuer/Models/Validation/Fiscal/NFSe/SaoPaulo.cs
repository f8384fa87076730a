/*
 * Validates an invoice before each service-invoice operation: issuing checks the issuer and the
 * optional service taker, while inquiry and cancellation check the issuer plus the invoice number
 * and series. All checks report into the one ValidationResult made by the base constructor, and
 * every method returns that same object, so calls on one instance share one result. Number
 * skipping, events and situation inquiry throw NotSupportedException.
 */
using System;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal.NFSe {
	public class SaoPaulo : BaseValidation {
		public SaoPaulo(Models.Fiscal.Invoice invoice) : base(invoice) { }

		public override Utility.Validation.ValidationResult Invoice() {
			ValidateCompany();
			ValidateBilling();
			return _validationResult;
		}

		public override Utility.Validation.ValidationResult Inquire() {
			ValidateCompany();
			ValidateInvoiceKey();
			return _validationResult;
		}

		public override Utility.Validation.ValidationResult InquireInvoice() {
			ValidateCompany();
			ValidateInvoiceKey();
			return _validationResult;
		}

		public override Utility.Validation.ValidationResult SkipNumber() { throw new NotSupportedException(); }

		public override Utility.Validation.ValidationResult Event() { throw new NotSupportedException(); }

		public override Utility.Validation.ValidationResult Cancel() {
			ValidateCompany();
			ValidateInvoiceKey();
			return _validationResult;
		}

		#region Metodos Virtuais

		protected virtual void ValidateCompany() {
			//Emitente
			_validationResult.AssertArgumentNotNull(_invoice.Company, "Informações do emitente obrigatório");

			// Stops once the missing-issuer message is recorded, so the field checks below never
			// read a null Company.
			if(_invoice.Company == null) {
				return;
			}

			//Obrigatório CNPJ/CPF
			_validationResult.AssertArgumentNotNullEmpty(_invoice.Company.Cnpj, "Documento CNPJ/CPF do emitente obrigatório");

			//Obrigatório CNPJ/CPF Valido
			if(!string.IsNullOrEmpty(_invoice.Company.Cnpj)
			   && !ValidationTools.IsCnpj(_invoice.Company.Cnpj)
			   && !ValidationTools.IsCpf(_invoice.Company.Cnpj)) {
				// Reached only for a non-empty document that fails both the CNPJ and the CPF
				// check; an empty document is left to the required check above.
				_validationResult.AddMessage("Documento CNPJ/CPF do emitente inválido");
			}

			//Obrigatório Inscrição Municipal
			_validationResult.AssertArgumentNotNullEmpty(_invoice.Company.Im, "Inscrição Municipal obrigatório");
		}

		protected virtual void ValidateBilling() {
			// The taker is optional: && binds tighter than ||, so nothing is checked when it is
			// null or both its CNPJ and CPF are empty; when both are present, each is checked
			// separately.
			if(_invoice.PersonInvoice == null || string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) && string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf)) {
				return;
			}

			//Obrigatório CNPJ Valido
			if(!string.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj))
				_validationResult.AssertArgumentFalse(!ValidationTools.IsCnpj(_invoice.PersonInvoice.Cnpj), "CNPJ do tomador informado é inválido");
			//Obrigatório CPF Valido
			if(!string.IsNullOrEmpty(_invoice.PersonInvoice.Cpf))
				_validationResult.AssertArgumentFalse(!ValidationTools.IsCpf(_invoice.PersonInvoice.Cpf), "CPF do tomador informado é inválido");
		}

		protected virtual void ValidateInvoiceKey() {
			_validationResult.AssertArgumentNotNull(_invoice.InvoiceNumber, "Número da NFe obrigatório para geração da chave");
			// The HasValue guard keeps a null number to the message above; a number like 0 or -5
			// fails this check.
			if(_invoice.InvoiceNumber.HasValue)
				_validationResult.AssertArgumentTrue(_invoice.InvoiceNumber > 0, "Número do Documento Fiscal inválido");

			_validationResult.AssertArgumentNotNull(_invoice.InvoiceSerie, "Série da NFe obrigatório para geração da chave");
			if(!string.IsNullOrEmpty(_invoice.InvoiceSerie)) {
				// Only a non-empty series is parsed; text like "A1" fails int.TryParse, so this
				// assertion fails.
				_validationResult.AssertArgumentTrue(int.TryParse(_invoice.InvoiceSerie, out int serie) && (serie <= 889 || !(serie < 0)), "");
			}
		}

		#endregion

		public override Utility.Validation.ValidationResult InquireSituation() { throw new NotSupportedException(); }
	}
}
