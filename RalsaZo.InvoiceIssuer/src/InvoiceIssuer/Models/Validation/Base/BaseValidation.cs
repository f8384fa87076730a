/*
 * Base for per-city invoice validators: the constructor keeps the invoice and creates one
 * ValidationResult, and subclasses implement one method per operation, each reporting into and
 * returning that shared result.
 */
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Validation;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Base {
	public abstract class BaseValidation {
		public Invoice _invoice { get; private set; }

		public ValidationResult _validationResult { get; protected set; }

		public BaseValidation(Invoice invoice) {
			_invoice = invoice;
			_validationResult = new ValidationResult();
		}

		public abstract ValidationResult Invoice();

		public abstract ValidationResult Inquire();

		public abstract ValidationResult InquireSituation();

		public abstract ValidationResult InquireInvoice();

		public abstract ValidationResult SkipNumber();

		public abstract ValidationResult Event();

		public abstract ValidationResult Cancel();
	}
}
