/*
 * Validates a fiscal invoice when the object is constructed, then builds it on demand. The
 * constructor checks the invoice and copies the state and city codes from its billing address. It
 * then picks a validator and a builder that match the invoice model. Next it uses reflection to
 * find the validator method named by the request method's description, and runs it at once, so
 * validation results exist before any public method is called. IsValid and Messages read that
 * result, and Create refuses to build unless the result is valid.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Models.Validation.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace RalsaZo.InvoiceIssuer.Models.Constructor
{
    public class BuildInvoice
    {
        #region Atributtes

        private Models.Fiscal.Invoice _invoice;

        /// <summary>
        /// Model-specific builder chosen in the constructor; Create delegates to it once validation
        /// has passed.
        /// </summary>
        private BaseAutonomous _baseAutonomous;

        /// <summary>
        /// Model-specific validator chosen in the constructor; its result backs both IsValid and
        /// Messages.
        /// </summary>
        private BaseValidation _baseValidation;

        #endregion Atributtes

        public BuildInvoice(Models.Fiscal.Invoice invoice, Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            // Validate the fiscal document type and method
            AssertionConcern.AssertRequestTrue(invoice != null, "Objeto invoice obrigatório.");
            AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumInvoiceModel), invoice.InvoiceModel),
                "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");
            AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumMethodRequest), invoice.MethodRequest), "Método especificado é inválido.");

            //Instaciação para validação e atribuição dos objetos de valdiação para construtor
            this._invoice = invoice;

            if (this._invoice?.CompanyFatAddress != null)
            {
                // The cast does not check the number against EnumState, so any IBGE state code is
                // stored as it is.
                this._invoice.StateCode = (EnumState)this._invoice.CompanyFatAddress.StateIbgeCode;
                this._invoice.CityCode = invoice.CompanyFatAddress.CityIbgeCode;
            }

            //switch model invoice
            switch (invoice.InvoiceModel)
            {
                // NFe and NFCe share the same validator and the same builder.
                case EnumInvoiceModel.NFe:
                case EnumInvoiceModel.NFCe:
                    this._baseValidation = new ValidationNFe(this._invoice);
                    this._baseAutonomous = new AutonomousNFe(this._invoice, configuration);
                    break;

                case EnumInvoiceModel.NFSe:
                    this._baseValidation = new ValidationNFSe(this._invoice);
                    this._baseAutonomous = new AutonomousNFSe(this._invoice, configuration);
                    break;

                case EnumInvoiceModel.CFe:
                    this._baseValidation = new ValidationSAT(this._invoice);
                    this._baseAutonomous = new AutonomousSAT(this._invoice, configuration);
                    break;

                case EnumInvoiceModel.CTe:
                    this._baseValidation = new ValidationCTe(this._invoice);
                    this._baseAutonomous = new AutonomousCTe(this._invoice, configuration);
                    break;

                case EnumInvoiceModel.MDFe:
                    // MDFe stops construction here, before any validation method runs.
                    throw new NotImplementedException("Modelo especificado não implementado.");
            }
            //Validation by chosen method
            var _method = this._baseValidation.GetType().GetMethod(invoice.MethodRequest.GetDescription());

            if (_method == null)
            {
                throw new ProviderNotSupportedException("Não existe método implementado de validação para o método escolhido. Método: " + invoice.MethodRequest.GetDescription());
            }

            // Exceptions thrown inside the reflected method reach this point wrapped in a
            // TargetInvocationException.
            try
            {
                _method.Invoke(this._baseValidation, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // Rethrows the inner exception with its original stack trace, so callers see the
                // validator's own exception type rather than the reflection wrapper.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        #region Public Method

        /// <summary>
        /// Invoice is valid or invalid for created
        /// </summary>
        /// <returns>true if is valid, false if is not valid</returns>
        public bool IsValid()
        {
            return this._baseValidation._validationResult.isValid;
        }

        /// <summary>
        /// Messages exceptions of builder
        /// </summary>
        /// <returns>List validation messages</returns>
        public List<Utility.Validation.ValidationMessages> Messages()
        {
            return this._baseValidation._validationResult.messages;
        }

        /// <summary>
        /// Build invoice for model identified
        /// </summary>
        public BaseAutonomous Create()
        {
            // Blocks building an invoice that the validation run in the constructor reported as
            // invalid.
            AssertionConcern.AssertArgumentTrue(IsValid(), "Objeto invoice não passou pelo sistema de validação, impossível criar o documento fiscal.");

            return this._baseAutonomous.Create();
        }

        #endregion Public Method
    }
}
