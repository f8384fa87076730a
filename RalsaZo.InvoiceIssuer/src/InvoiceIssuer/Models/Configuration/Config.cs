using System;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Configuration;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using RalsaZo.Models.Fiscal;

// ReSharper disable InconsistentNaming

namespace RalsaZo.InvoiceIssuer.Models.Configuration
{
    /// <summary>
    /// Classe de configurações da invoice
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Ambiente que o invoice será emitida
        /// </summary>
        public EnumEnvironment environment { get; set; }

        /// <summary>
        /// Método de processamento da invoice
        /// </summary>
        public EnumMethodRequest method { get; private set; }

        /// <summary>
        /// Modelo da invoice
        /// </summary>
        public EnumInvoiceModel model { get; private set; }

        /// <summary>
        /// Código do estado de origem da invoice
        /// </summary>
        public EnumState state { get; set; }

        /// <summary>
        /// Código do municipio de emissão da invoice
        /// </summary>
        public int city { get; set; }

        /// <summary>
        /// Versão do laytout da invoice
        /// </summary>
        public double version { get; set; }

        /// <summary>
        /// Tipo da emissão da invoice
        /// </summary>
        public int? emissionType { get; set; }

        /// <summary>
        /// Template ao qual o danfe se baseará
        /// </summary>
        public TemplateTypeEnum templateType { get; set; }

        /// <summary>
        /// Método que popula todas as propriedades contidas na classe
        /// </summary>
        /// <param name="fiscal">Qualquer documento fiscal</param>
        /// <param name="_method">[Opcional] Método de processamento da NFe, caso não esteja preenchido o campo no objeto</param>
        /// <param name="forceProduction">[Opcional] Flag para forçar o envio do documento fiscal para produção caso esteja preenchido Ambiente no Configuration</param>
        /// <param name="forceHomologation">[Opcional] Flag para forçar o envio do documento fiscal para homologação caso esteja preenchido Ambiente no Configuration</param>
        public void SetConfig(BaseFiscal fiscal, EnumMethodRequest? _method = null, bool forceProduction = false, bool? forceHomologation = false)
        {
            // Null is rejected before anything else, because every later step reads fiscal and
            // several also write to it.
            AssertionConcern.AssertArgumentNotNull(fiscal, "Objeto de configuração não especificado");

            // Forcing an environment overwrites both this config and the document itself, so the
            // value checked further down is the forced one.
            if (forceProduction)
            {
                environment = EnumEnvironment.Production;
                fiscal.Environment = EnumEnvironment.Production;
            }

            // This runs after the production override, so when both flags are set, homologation
            // wins.
            if (forceHomologation == true)
            {
                environment = EnumEnvironment.Homologation;
                fiscal.Environment = EnumEnvironment.Homologation;
            }

            Invoice invoice = null;

            // Only an exact Invoice type matches; a subclass of Invoice is treated as a generic
            // fiscal document and skips the template, method and address handling.
            if (fiscal.GetType() == typeof(Invoice))
            {
                invoice = (Invoice)fiscal;
                this.templateType = invoice.TemplateType;
            }

            //Se o metodo nao vier como parametro no config, vem o metodo do invoice (checar se o invoice nao eh null e se o method esta dentro do range de enums)
            if (invoice != null && !_method.HasValue && Enum.IsDefined(typeof(EnumMethodRequest), invoice.MethodRequest))
            {
                //Metodo do invoice
                method = invoice.MethodRequest;
            }
            else if (_method.HasValue)
            {
                //Se o metodo for inválido, lança exceção
                AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumMethodRequest), _method), "Método especificado inválido");

                //Metodo passada como parametro da construtora Config se ele nao for null
                method = _method.Value;
            }
            else
            {
                //Metodo padrao obtido a partir do nome do tipo do documento fiscal
                method = EnumTools.GetValueFromDescription<EnumMethodRequest>(fiscal.GetType().Name);
            }

            //Ambiente da invoice
            AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumEnvironment), fiscal.Environment), "Ambiente inválido, favor especificar 1 para produção ou 2 para homologação");
            // The environment is validated and copied after the force flags, so a forced value
            // always passes this check.
            this.environment = fiscal.Environment;

            //Modelo da invoice
            AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumInvoiceModel), fiscal.InvoiceModel), "Modelo da invoice especificada é inválida. (NFe = 1, NFCe = 2, NFSe = 3, CFe = 4, MDFe = 5, CTe = 6, DFe = 7)");
            this.model = fiscal.InvoiceModel;

            if (invoice != null)
            {
                // For an Invoice, the state and city supplied by the caller are replaced with the
                // IBGE codes of the billing address, which is cast directly to EnumState and
                // validated below.
                fiscal.StateCode = (EnumState)invoice.CompanyFatAddress.StateIbgeCode;
                fiscal.CityCode = invoice.CompanyFatAddress.CityIbgeCode;

                // A CTe takes its location from the carrier address instead, so CarrierAddress
                // must be filled in for that model.
                if(invoice.InvoiceModel == EnumInvoiceModel.CTe)
                {
                    fiscal.StateCode = (EnumState)invoice.InvoiceCarrier.CarrierAddress.StateIbgeCode;
                    fiscal.CityCode = invoice.InvoiceCarrier.CarrierAddress.CityIbgeCode;
                }
            }

            //Estado e município da invoice
            AssertionConcern.AssertRequestTrue(Enum.IsDefined(typeof(EnumState), fiscal.StateCode), "Código do estado inválido");
            this.state = fiscal.StateCode;
            // The city is copied first and then reset below for every model except NFSe; -1
            // matches the Location convention for national scope.
            this.city = fiscal.CityCode;

            //Apenas a NFSe depende do município de emissão
            if (fiscal.InvoiceModel != EnumInvoiceModel.NFSe)
            {
                this.city = -1;
            }

            if(fiscal.InvoiceModel == EnumInvoiceModel.DFe)
            {
                // DFe is resolved without a state, so the state is cleared after the validation
                // above has already passed.
                this.state = EnumState.None;
            }

        }
    }
}
