/*
 * Supplies the CTe variant of BaseValidation, built from an invoice through the base constructor.
 * Each operation override returns the base class's _validationResult as it stands, without running
 * a check of its own. Callers get whatever that result holds after construction.
 */
using RalsaZo.InvoiceIssuer.Utility.Validation;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    public class ValidationCTe : BaseValidation
    {        
        public ValidationCTe(Invoice invoice) : base(invoice) { }
        
        public override ValidationResult Cancel()
        {            
            return _validationResult;
        }

        public override ValidationResult Event()
        {
            return _validationResult;
        }

        public override ValidationResult Inquire()
        {
            return _validationResult;
        }

        public override ValidationResult InquireInvoice()
        {
            return _validationResult;
        }

        public override ValidationResult InquireSituation()
        {
            return _validationResult;
        }

        public override ValidationResult Invoice()
        {
            return _validationResult;
        }

        public override ValidationResult SkipNumber()
        {
            return _validationResult;
        }
    }
}
