using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Models.Pos;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using RalsaZo.Models.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.FidelityProgram {
    /// <summary>
    /// Thin facade: every call resolves the integration for the given partner through
    /// FidelityProgramIntegrationBusiness.Factory and delegates to it.
    /// </summary>
    public class FidelityProgramBusiness {

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #region Construtor
        public FidelityProgramBusiness(InstallAttributes installAttributes, ILogger logger) {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        ///<sumary>
        /// Obter dados da Empresa configurada no parceiro de fidelidade
        ///</sumary>
        public Company CompanyGet(Models.Partners.PartnersEnum partners) {
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).CompanyGet();
        }

        ///<sumary>
        /// Configuração de Id das Lojas e Redes que se comunicarão com o parceiro de fidelidade
        ///</sumary>
        public CompanySuccess CompanySave(PartnersEnum partners, string contractID = null, string Login = null, string Password = null, int? IdStore = null, int? IdClient = null) {
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).CompanySave(contractID, Login, Password, IdStore, IdClient);
        }

        ///<sumary>
        /// Obter cliente configurado no parceiro de fidelidade
        ///</sumary>
        public Client ClientGet(PartnersEnum partners, ClientRequest request) {
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).ClientGet(request);
        }

        ///<sumary>
        /// Cadastro de um novo cliente no parceiro de fidelidade
        ///</sumary>
        public Client ClientSave(PartnersEnum partners, ClientRequest request) {
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).ClientSave(request);
        }

        ///<sumary>
        /// Obtém lista de vendas representadas por um objeto de mesma estrutura da API do Fidelidade 
        ///</sumary>
        public SaleFidelity SaleGet(PartnersEnum partners, DateTime? startDate) {
            // startDate is accepted but not forwarded; the integration's SaleGet takes no date.
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).SaleGet();
        }

        ///<sumary>
        /// Aprova vendas e envia os dados de pagamentos para o parceiro de fidelidade
        ///</sumary>
        public SaleFidelity SendSale(Coupon coupon, string invoiceJson, bool usingPoints = false, string transactionCode = null) {
            // A coupon without a partner, or with PartnersEnum.NONE, is not sent and the caller
            // gets null.
            if (!coupon.PartnerID.HasValue || coupon.PartnerID.Value == PartnersEnum.Notvalid)//Se não possui um parceiro de fidelidade, retorna nulo
                return null;
            return FidelityProgramIntegrationBusiness.Factory(coupon.PartnerID.Value, installAttributes, logger).FinalizeSale(coupon, invoiceJson, usingPoints, transactionCode);
        }

        ///<sumary>
        /// Aprova pre-vendas e envia os dados de pagamentos para o parceiro de fidelidade
        ///</sumary>
        public SaleFidelity SendPreSale(Coupon coupon, string invoiceJson, string transactionCode, int? operationTypeID = null) {
            // Unlike SendSale, PartnersEnum.NONE is not filtered here and is passed to the
            // factory.
            if (!coupon.PartnerID.HasValue)//Se não possui um parceiro de fidelidade, retorna nulo
                return null;
            return FidelityProgramIntegrationBusiness.Factory(coupon.PartnerID.Value, installAttributes, logger).FinalizePreSale(coupon, invoiceJson, transactionCode, operationTypeID);
        }

        ///<sumary>
        /// Efetua aplicação em venda previamente finalizada
        ///</sumary>
        public SaleFidelity ApplyPreSale(Coupon coupon, string invoiceJson, string transactionCode, string id) {
            if (!coupon.PartnerID.HasValue)//Se não possui um parceiro de fidelidade, retorna nulo
                return null;
            return FidelityProgramIntegrationBusiness.Factory(coupon.PartnerID.Value, installAttributes, logger).FinalizeApplyPreSale(coupon, invoiceJson, transactionCode, id);
        }

        ///<sumary>
        /// Cancela uma venda no parceiro de fidelidade
        ///</sumary>
        public SaleFidelity SaleCancel(PartnersEnum partners, string saleId, Coupon coupon = null) {  
            // NONE means no loyalty partner, so there is nothing to cancel and null is returned.
            if (partners == PartnersEnum.Notvalid)//Se não possui um parceiro de fidelidade, retorna nulo
                return null;

            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).SaleCancel(saleId, coupon);
        }

        ///<sumary>
        /// Cancela um pagamento no parceiro de fidelidade
        ///</sumary>
        public SaleFidelity PaymentCancel(PartnersEnum partners, string saleId, string paymentId) {
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).PaymentCancel(saleId, paymentId);
        }

        ///<sumary>
        /// Obter lista de pontos a serem recebidos no sistema
        ///</sumary>
        public ReceivedPointsList ReceivedPointsList(PartnersEnum partners) {
            return FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).ReceivedPointsList();
        }

        ///<sumary>
        /// Sinalizar pontos processados
        ///</sumary>
        public void SavePoints(PartnersEnum partners, decimal distributedPoints) {
            // Passes no coupon, only the point total, to mark points as processed.
            FidelityProgramIntegrationBusiness.Factory(partners, installAttributes, logger).FidelityProgramSaveCouponPoints(null, distributedPoints);
        }

        ///<sumary>    
        /// Envia solicitação para cadastro do programa de fidelidade
        ///</sumary>
        public bool SendFormToEmail(PartnersEnum partner, string cnpj, string domain, string officialName, string alternativeName, string email, string phone, string zipCode, string address, string number, string complement, string district, string city, string state, bool acceptForm = true) {
            // The template file is picked by partner name, e.g. "Partners\\<partner>.html", under
            // the installation's source.
            string commandLine = Application.GetEmailTemplate(string.Format("Partners\\{0}.html", partner), installAttributes.SourceId);
            string emailRemetent = "backend@vendor.example";

            // Each placeholder is replaced as plain text; values are inserted into the HTML body
            // without encoding.
            commandLine = commandLine.Replace("[CNPJ]", cnpj);
            commandLine = commandLine.Replace("[OfficialName]", officialName);
            commandLine = commandLine.Replace("[AlternativeName]", alternativeName);
            commandLine = commandLine.Replace("[Email]", email);
            commandLine = commandLine.Replace("[Phone]", phone);
            commandLine = commandLine.Replace("[Domain]", domain);
            commandLine = commandLine.Replace("[ZipCode]", zipCode);
            commandLine = commandLine.Replace("[Address]", address);
            commandLine = commandLine.Replace("[Number]", number);
            commandLine = commandLine.Replace("[Complement]", complement);
            commandLine = commandLine.Replace("[District]", district);
            commandLine = commandLine.Replace("[City]", city);
            commandLine = commandLine.Replace("[State]", state);

            try {
                RalsaZo.Models.Common.EmailConfig it = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings(null);
                // The sender is the installation's redirect address and the form always goes to
                // the fixed backend address.
                it.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                it.ToAddressList.Add(new MailAddress(emailRemetent));

                List<Attachment> attachmentList = new List<Attachment>();
                string emailSubject = string.Format("[{0} Contato RalsaZo - {1}]", Application.GetApplicationName(installAttributes.SourceId), partner);
                Application.SendEmail(logger, it, emailSubject, commandLine, true, attachmentList);

                return true;
            } catch {
                return false;
            }
        }
    }
}
