/*
 * Validates an invoice for service-invoice operations, rewriting its document numbers in place
 * first when Invoice is the entry point. Invoice, Inquire, InquireInvoice and Cancel run shared
 * checks into _validationResult and return early once it is invalid; InquireSituation runs none,
 * and SkipNumber and Event throw. ValidateLocation reads a JSON provider list from the executable
 * folder and stores the name matching the invoice's city in providerNameNfse. otherValidations
 * then uses that name to build a provider-specific validator by reflection, and its messages are
 * merged into this result.
 */
using RalsaZo.InvoiceIssuer.Models.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Validation.Base;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Validation.Fiscal
{
    /// <summary>
    /// Classe para validação dos dados antes de enviar para sefaz
    /// </summary>
    public class ValidationNFSe : BaseValidation
    {
        #region [ Propertys ]

        /// <summary>
        /// Proriedade privada para guardar o nome do provedor, caso tenha
        /// </summary>
        private String providerNameNfse;

        #endregion [ Propertys ]

        /// <summary>
        /// Contrutor padrão
        /// </summary>
        /// <param name="invoice">Invoice a ser validada</param>
        public ValidationNFSe(Invoice invoice) : base(invoice) { }

        /// <summary>
        /// Realiza a validação da invoice
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult Invoice()
        {
            // The invoice is checked for null before FixDocument runs, and FixDocument runs only
            // once the invoice exists.
            this.ValidateInvoice();
            if (this._invoice != null)
                this.FixDocument();

            // Stops before the field checks, which read members of _invoice, once the null check
            // or anything earlier has left the result invalid.
            if (!this._validationResult.isValid)
                return this._validationResult;

            // Each check below appends its own message rather than stopping, so one call can
            // report several problems; ValidateLocation must run before otherValidations because
            // it sets providerNameNfse.
            this.ValidateEnvironment();
            this.ValidateModel();
            this.ValidateLocation();
            this.ValidateDate();
            this.ValidateCompany();
            this.ValidateInvoiceKey();
            this.ValidateTax();
            this.ValidateItem();

            // Provider-specific rules run only when the base checks left the result valid, so
            // their messages never mix with base failures.
            if (!this._validationResult.isValid)
                return this._validationResult;

            // A null result means no provider name was stored or no class exists for it, so the
            // base result is returned unchanged.
            var result = this.otherValidations();

            if (result is null)
                return this._validationResult;

            // Only the message text is copied, so each provider message is re-added through
            // AddMessage on this result.
            result.messages.ForEach(x => this._validationResult.AddMessage(x.message));

            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult Inquire()
        {
            this.ValidateInvoice();

            if (!this._validationResult.isValid)
                return this._validationResult;

            // Inquiries check only environment, model and location; the location check still
            // resolves the provider so the city-specific rules can run below.
            this.ValidateEnvironment();
            this.ValidateModel();
            this.ValidateLocation();

            if (!this._validationResult.isValid)
                return this._validationResult;

            var result = this.otherValidations();

            if (result is null)
                return this._validationResult;

            result.messages.ForEach(x => this._validationResult.AddMessage(x.message));

            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult InquireInvoice()
        {
            this.ValidateInvoice();

            if (!this._validationResult.isValid)
                return this._validationResult;

            this.ValidateEnvironment();
            this.ValidateModel();
            this.ValidateLocation();
            
            if (!this._validationResult.isValid)
                return this._validationResult;

            // The provider method that runs is chosen by the invoice's MethodRequest, not by which
            // entry point was called.
            var result = this.otherValidations();

            if (result is null)
                return this._validationResult;

            result.messages.ForEach(x => this._validationResult.AddMessage(x.message));

            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada para cancelamento
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult SkipNumber() { throw new NotSupportedException(); }

        /// <summary>
        /// Events and number skipping are not supported here, so both throw NotSupportedException
        /// instead of returning a result.
        /// </summary>
        public override ValidationResult Event() { throw new NotSupportedException(); }

        /// <summary>
        /// Cancellation runs the same reduced checks and provider hand-off as Inquire.
        /// </summary>
        public override ValidationResult Cancel()
        {
            this.ValidateInvoice();

            if (!this._validationResult.isValid)
                return this._validationResult;

            this.ValidateEnvironment();
            this.ValidateModel();
            this.ValidateLocation();

            if (!this._validationResult.isValid)
                return this._validationResult;

            var result = this.otherValidations();

            if (result is null)
                return this._validationResult;

            result.messages.ForEach(x => this._validationResult.AddMessage(x.message));

            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da consulta de situação da invoice
        /// </summary>
        /// <returns>Resultado da validação</returns>
        public override ValidationResult InquireSituation()
        {
            // Returns the result without running any check.
            return this._validationResult;
        }

        /// <summary>
        /// Realiza a validação da invoice a ser consultada
        /// </summary>
        protected virtual void ValidateInvoice()
        {
            // Callers test isValid right after this because the other checks dereference _invoice.
            this._validationResult.AssertArgumentNotNull(this._invoice, "Objeto invoice obrigatório");
        }

        /// <summary>
        /// Realiza validações sobre o ambiente
        /// </summary>
        protected virtual void ValidateEnvironment()
        {
            // Enum.IsDefined accepts only values declared in EnumEnvironment; any other number
            // adds the message.
            this._validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumEnvironment), this._invoice.Environment), "Ambiente inválido, favor especificar 1 para produção ou 2 para homologação");
        }

        /// <summary>
        /// Realiza a validação do modelo da invoice/nfe
        /// </summary>
        protected virtual void ValidateModel()
        {
            this._validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumInvoiceModel), this._invoice.InvoiceModel), "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");
        }

        /// <summary>
        /// Realiza as validações de localizações, passando por cidade e estado atualmente
        /// </summary>
        protected virtual void ValidateLocation()
        {
            // An unknown state code adds a message but does not stop the provider lookup below.
            this._validationResult.AssertArgumentTrue(Enum.IsDefined(typeof(EnumState), this._invoice.StateCode), "Código IBGE do estado inválido");

            // The provider list is read from disk on every call; a missing file throws rather than
            // adding a message, so the exception leaves whichever entry point called this.
            string nfseAvailableFile = RalsaZo.InvoiceIssuer.Utility.Tools.IOTools.GetExecutableFolderPath() + "/SoapClient/config/NFSeAvailable.json";

            if (!File.Exists(nfseAvailableFile))
                throw new InvalidOperationException("Erro no método ValidateLocation -- Arquivo não encontrado -- " + nfseAvailableFile);

            List<NFSeAvailable> list;

            using (StreamReader sreader = File.OpenText(nfseAvailableFile))
            {
                list = JsonConvert.DeserializeObject<List<NFSeAvailable>>(sreader.ReadToEnd());
            }

            // Keeps each provider entry whose citiesCode contains the invoice's city code: a city
            // listed under one provider yields one entry, a city listed under two yields two.
            var listConfig = list.Where(x => x.citiesCode.Contains(this._invoice.CityCode)).ToList();

            // With no match a message is added and the method returns without assigning
            // providerNameNfse.
            this._validationResult.AssertArgumentFalse(listConfig.FirstOrDefault() == null || listConfig.Count() == 0, "NFSe não implementada para a cidade especificada.");

            if (listConfig.FirstOrDefault() == null)
                return;

            // With two or more matches a message is added, yet the first entry's name is still
            // stored; the failed result then keeps every caller from reaching otherValidations.
            this._validationResult.AssertArgumentFalse(listConfig.Count() >= 2, "Há mais de um provedor ativo para tal cidade, favor entrar em contato com o administrador");

            providerNameNfse = listConfig.FirstOrDefault().name;
        }

        /// <summary>
        /// Realiza validação de data da invoice
        /// </summary>
        protected virtual void ValidateDate()
        {
            // A missing IssueDate becomes DateTime.MinValue, the range's lower bound; the upper
            // bound is the current local time plus one day, so a date up to 24 hours ahead is in
            // range.
            DateTime issueDate = this._invoice.IssueDate ?? DateTime.MinValue;
            this._validationResult.AssertArgumentRange(issueDate, DateTime.MinValue, DateTime.Now.AddDays(1), "Data de emissão inválido");
        }

        /// <summary>
        /// Realiza as validações da company
        /// </summary>
        protected virtual void ValidateCompany()
        {
            this._validationResult.AssertArgumentNotNull(this._invoice.Company, "Informações do emitente obrigatório");

            // Returns after the message so the Cnpj checks never dereference a null Company.
            if (this._invoice.Company == null)
                return;

            this._validationResult.AssertArgumentNotNullEmpty(this._invoice.Company.Cnpj, "Documento CNPJ/CPF do emitente obrigatório");

            if (!string.IsNullOrEmpty(this._invoice.Company.Cnpj))
            {
                // Passes if the value is a valid CNPJ or a valid CPF; when called from Invoice it
                // was already rewritten by FixDocument.
                if (!this._invoice.Company.Cnpj.IsCnpj() && !this._invoice.Company.Cnpj.IsCpf())
                    this._validationResult.AddMessage("Documento CNPJ/CPF do emitente inválido");
            }
        }
        
        /// <summary>
        /// Realiza as validações da chave
        /// </summary>
        protected virtual void ValidateInvoiceKey()
        {
            this._validationResult.AssertArgumentNotNull(this._invoice.InvoiceSerie, "Série da NFe obrigatório para geração da chave");

            // Only a non-empty series is checked further.
            if (!string.IsNullOrEmpty(this._invoice.InvoiceSerie))
            {
                // A numeric series must be 0 to 889, so "1" and "889" pass while "890" and "-1"
                // fail; a non-numeric series must be one non-space character, so "A" passes but
                // "AB" fails.
                if (int.TryParse(this._invoice.InvoiceSerie, out _))
                {
                    this._validationResult.AssertArgumentTrue(int.Parse(this._invoice.InvoiceSerie) <= 889 && int.Parse(this._invoice.InvoiceSerie) >= 0, "Número de serie do Documento Fiscal inválida");
                }
                else
                {
                    this._validationResult.AssertArgumentTrue(this._invoice.InvoiceSerie.Length == 1 && this._invoice.InvoiceSerie.IndexOf(" ") <= -1, "Número de serie do Documento Fiscal inválida");
                }
            }
        }

        /// <summary>
        /// Realiza as validações dos tributos da invoice
        /// </summary>
        protected virtual void ValidateTax()
        {
            // Without items there is nothing to check here; ValidateItem reports the missing
            // items.
            if (this._invoice.Items == null || this._invoice.Items.Count == 0)
                return;

            var taxes = new List<InvoiceItemTax>();
            this._invoice.Items.ForEach(x => 
            {
                // Gathers ISSQN taxes from each item's InvoiceItemTaxList, comparing the stored
                // TaxTributeID with the enum's integer value.
                taxes.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ISSQN).ToList());
            });
            
            this._validationResult.AssertArgumentFalse(taxes.Count == 0, "Tributo ISSQN obrigatório");

            // Only the first collected ISSQN tax is checked for activity code and rate; with two
            // items each carrying an ISSQN tax, the second item's tax is not examined here.
            if (taxes?.Any() == true)
            {
                this._validationResult.AssertArgumentFalse(String.IsNullOrEmpty(taxes.FirstOrDefault().ActivityCode), "Código de atividade obrigatório");
                this._validationResult.AssertArgumentNotNull(taxes.FirstOrDefault().Aliq, "Alíquota obrigatório");
            }
        }

        /// <summary>
        /// Realiza as validações dos itens da invoice
        /// </summary>
        protected virtual void ValidateItem()
        {
            this._validationResult.AssertArgumentFalse(this._invoice.Items == null || this._invoice.Items.Count == 0, "Itens/serviços obrigatórios");

            if (this._invoice.Items == null || this._invoice.Items.Count == 0)
                return;

            // Counts items whose Item.Name is null or empty; one such item is enough to add the
            // message.
            this._validationResult.AssertArgumentFalse(this._invoice.Items.Where(x => string.IsNullOrEmpty(x.Item.Name)).Count() > 0, "Nome de itens/serviços são obrigatórios");
        }

        /// <summary>
        /// Método para validação de regras implementadas para NFSe de acordo com cada cidade e/ou provedor
        /// </summary>
        private ValidationResult otherValidations()
        {
            // No provider was stored by ValidateLocation, so there are no extra rules to run.
            if (String.IsNullOrEmpty(providerNameNfse))
                return null;

            // The provider name is used as a class name in this namespace; without an assembly
            // name Type.GetType searches only the calling assembly and the core library.
            Type type = Type.GetType($"RalsaZo.InvoiceIssuer.Models.Validation.Fiscal.NFSe.{providerNameNfse}");

            if (type == null)
                return null;

            // The provider class must derive from BaseValidation, have a constructor taking the
            // invoice, and expose a public parameterless method named by the description of
            // MethodRequest; that method's ValidationResult is returned.
            var obj = (BaseValidation)Activator.CreateInstance(type, this._invoice);
            return (ValidationResult)obj.GetType().GetMethod(this._invoice.MethodRequest.GetDescription()).Invoke(obj, null);
        }

        /// <summary>
        /// Método para limpar e validar se document está no padrão Cnpj
        /// </summary>
        private void FixDocument()
        {
            // Each document field is overwritten in place with FixCnpjCpf's result, so the later
            // CNPJ/CPF checks see the rewritten values.
            if (this._invoice.InvoiceCarrier != null)
                this._invoice.InvoiceCarrier.CnpjCpf = DocumentValidation.FixCnpjCpf(this._invoice.InvoiceCarrier?.CnpjCpf);
            if (this._invoice.Company != null)
                this._invoice.Company.Cnpj = DocumentValidation.FixCnpjCpf(this._invoice.Company.Cnpj);
            if (this._invoice.PersonInvoice != null)
            {
                this._invoice.PersonInvoice.Cnpj = DocumentValidation.FixCnpjCpf(this._invoice.PersonInvoice?.Cnpj);
                this._invoice.PersonInvoice.Cpf = DocumentValidation.FixCnpjCpf(this._invoice.PersonInvoice?.Cpf);
            }
            // These two fields are rewritten without a null guard, so FixCnpjCpf receives them
            // even when they are null.
            this._invoice.DeliveryCnpjCpf = DocumentValidation.FixCnpjCpf(this._invoice.DeliveryCnpjCpf);
            this._invoice.RemoveCnpjCpf = DocumentValidation.FixCnpjCpf(this._invoice.RemoveCnpjCpf);
        }
    }
}
