/*
 * Keeps the company's messaging-partner account, a matching payment type and partner transactions
 * in line with stored configuration. The account is stored as JSON through PartnersBusiness and
 * held in the whatsappAccount field. The constructor fills that field by calling GetAccount, so
 * later methods start from a non-null account. CreateConfigWhatsapp calls SavePaymentType first
 * and then writes the link and QR code; when SavePaymentType creates a new type, it replaces the
 * field with an account holding only the PaymentTypeID. CreatePartner copies the QR code of the
 * held account into each new transaction.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Whatsapp;
using RalsaZo.Utils;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;

namespace RalsaZo.Business.Partners
{
    public class WhatsappBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        private readonly PartnerTransactionDataAccess partnerTransactionDataAccess;
        private readonly PartnerTransactionBusiness partnerTransactionBusiness;

        /// <summary>
        /// Lazily loaded account shared by the methods below; GetAccount, CreateConfigWhatsapp and
        /// SavePaymentType assign it, while SaveAccount does not.
        /// </summary>
        private WhatsappAccount whatsappAccount;

        public WhatsappBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnerTransactionDataAccess = new PartnerTransactionDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
            this.partnerTransactionBusiness = new PartnerTransactionBusiness(installAttributes, logger);
            
            this.GetAccount();
        }
        
        /// <summary>
        /// Returns the held account when present, otherwise reads the stored config. A missing or
        /// blank config gives an empty account that is also kept, so storage is not read again on
        /// this instance.
        /// </summary>
        public WhatsappAccount GetAccount()
        {
            if (this.whatsappAccount != null)
            {
                return this.whatsappAccount;
            }

            CompanyPartnerConfig companyConfigWhatsapp = this.partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Whatsapp);
            if (companyConfigWhatsapp == null || string.IsNullOrWhiteSpace(companyConfigWhatsapp.ConfigJson))
            {
                return this.whatsappAccount = new WhatsappAccount();
            }

            this.whatsappAccount = JsonHelper.Deserialize<WhatsappAccount>(companyConfigWhatsapp.ConfigJson);
            return this.whatsappAccount;
        }

        /// <summary>
        /// The QR code is rebuilt as a 160x160 base64 image only when a link is set; otherwise
        /// QrCodeBase64 is saved as passed. The whatsapp argument then overwrites the field on the
        /// company configuration with ID 1, so calling without it sets that field to null.
        /// </summary>
        public WhatsappAccount SaveAccount(WhatsappAccount whatsappAccount, string whatsapp = null)
        {
            if (!string.IsNullOrEmpty(whatsappAccount.LinkWhatsapp))
            {
                whatsappAccount.QrCodeBase64 = BarcodeHelper.GetBase64QRcode(whatsappAccount.LinkWhatsapp, 160, 160);
            }

            this.partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Whatsapp,
                JsonHelper.Serialize(whatsappAccount, false), active: true);
            
            CompanyConfigurationBusiness companyConfigurationBusiness = new CompanyConfigurationBusiness(installAttributes, logger);
            CompanyConfiguration companyConfiguration = companyConfigurationBusiness.Get(1, false);
            companyConfiguration.Whatsapp = whatsapp;
            companyConfigurationBusiness.Save(companyConfiguration);

            return whatsappAccount;
        }
        
        /// <summary>
        ///  Criar a partir da configuração manual. QRCode estático.
        /// </summary>
        public void CreateConfigWhatsapp(string whatsapp)
        {
            PaymentType paymentType = this.SavePaymentType();

            if (this.whatsappAccount == null)
            {
                this.whatsappAccount = new WhatsappAccount();
            }

            this.whatsappAccount.PaymentTypeID = paymentType.PaymentTypeID;
            // Spaces, parentheses and hyphens are stripped and 55 is prefixed, so "(11) 1234-5678"
            // becomes phone=551112345678. A null number throws here, after the payment type has
            // already been saved.
            this.whatsappAccount.LinkWhatsapp =
                $"https://api.whatsapp.com/send?phone=55{whatsapp.Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", "")}";
            this.whatsappAccount.QrCodeBase64 = BarcodeHelper.GetBase64QRcode(this.whatsappAccount.LinkWhatsapp, 160, 160);

            this.partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Whatsapp,
                JsonHelper.Serialize(this.whatsappAccount, false), active: true);
        }

        /// <summary>
        /// Looks up the payment type by its EcfAlias and returns an existing one unchanged, without
        /// touching the stored account. Otherwise it builds the type and ensures a "QR Code" sale
        /// condition with one installment and 5 days to the first interval and to receipt. It then
        /// saves the type and stores a fresh account holding only the new PaymentTypeID. Any link,
        /// QR code or other settings stored before are dropped.
        /// </summary>
        public PaymentType SavePaymentType()
        {
            PaymentTypeBusiness paymentTypeBusiness = new PaymentTypeBusiness(this.installAttributes, this.logger);

            PaymentType paymentType =
                paymentTypeBusiness.ListAll().Where(currentPaymentType =>
                        "FENNOVIO-WHATSAPP".Equals(currentPaymentType.EcfAlias)).FirstOrDefault();
            if (paymentType != null)
            {
                return paymentType;
            }

            paymentType = new PaymentType();
            paymentType.IsPdv = true;
            paymentType.Name = "WHATSAPP";
            paymentType.Order = 999;
            paymentType.IsPreDefined = true;
            paymentType.EcfAlias = "FENNOVIO-WHATSAPP";
            paymentType.Code = "99"; //ECF
            paymentType.IsOnline = true;
            paymentType.Active = true;
            paymentType.PartnerID = PartnersEnum.Whatsapp;

            // The list can be null on a new instance, and the lookup below would throw on null.
            if (paymentType.PaymentConditions == null)
            {
                paymentType.PaymentConditions = new List<PaymentCondition>();
            }

            PaymentCondition cond = paymentType.PaymentConditions.FirstOrDefault(c => c.Name == "QR Code" ||
                                                                                      c.Name == "(QR Code)");
            if (cond == null)
            {
                cond = new PaymentCondition();
                cond.Name = "QR Code";
                cond.IsActiveSale = true;
                cond.IsCashCondition = false;
                cond.IsPreDefined = true;
                cond.IsActivePurchase = false;
                cond.InstallmentsQuantity = 1;
                cond.IntervalFirstDay = 5;
                cond.ReceiveDays = 5;
                paymentType.PaymentConditions.Add(cond);
            }

            cond.IsActiveSale = true;
            cond.IsCashCondition = false;
            cond.IsPreDefined = true;
            cond.IsActivePurchase = false;
            cond.InstallmentsQuantity = 1;
            cond.IntervalFirstDay = 5;
            cond.ReceiveDays = 5;
            
            PaymentType paymentTypeSaved = paymentTypeBusiness.Save(paymentType);

            this.whatsappAccount = new WhatsappAccount()
            {
                PaymentTypeID = paymentTypeSaved.PaymentTypeID
            };
            this.partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Whatsapp,
                JsonHelper.Serialize(this.whatsappAccount, false), active: true);

            return paymentTypeSaved;
        }

        /// <summary>
        /// Records a new transaction with the given ID as both TransactionID and ExternalReference.
        /// Its QR code is whatever the held account carries from GetAccount or an earlier call on
        /// this instance.
        /// </summary>
        public PartnerTransaction CreatePartner(string transactionID)
        {
            PartnerTransaction partnerTransaction = new PartnerTransaction();
            partnerTransaction.PartnerID = PartnersEnum.Whatsapp;
            partnerTransaction.TransactionID = transactionID;
            partnerTransaction.ExternalReference = transactionID;
            partnerTransaction.PosInstallmentID = 2;
            partnerTransaction.SaleOrderPaymentID = 0;
            partnerTransaction.QRCode = this.whatsappAccount.QrCodeBase64;

            PartnerTransactionDataAccess partnerTransactionDataAccess =
                new PartnerTransactionDataAccess(this.installAttributes, this.logger);
            partnerTransactionDataAccess.Save(partnerTransaction);

            return partnerTransaction;
        } 
        
        public PartnerTransaction CancelPartner(string transactionID)
        {
            // An unknown transaction ID gives an empty PartnerTransaction rather than null, so
            // callers cannot test for null to spot a missing record. A found one goes to
            // PartnerTransactionBusiness.Cancel.
            PartnerTransaction partnerTransaction = this.partnerTransactionDataAccess.GetByTransactionID(PartnersEnum.Whatsapp, transactionID);
            if (partnerTransaction == null)
            {
                return new PartnerTransaction();
            }

            return this.partnerTransactionBusiness.Cancel(partnerTransaction);
        }
    }
}
