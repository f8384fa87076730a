/*
 * Stores email subscriptions tied to an item and sends product-availability notices to them.
 * SendSubscriberEmail loads the active subscribers of one type for an item and, for the
 * availability type, emails each through SendProductAvaliableEmail, which checks stock, fills an
 * HTML template, sends it and then deactivates the subscription through Save. The data access and
 * item business objects are created once in the constructor and reused for every call on the
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using RalsaZo.Models.Common;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.EmailSubscriber;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess.EmailSubscriber;
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Library.Models;
using RalsaZo.Extensions;
using RalsaZo.Library;
using RalsaZo.Utils;

namespace RalsaZo.Business.EmailSubscriber
{
    public class EmailSubscriberBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly EmailSubscriberDataAccess emailSubscriberDataAccess;
        private readonly ItemBusiness itemBusiness;

        public EmailSubscriberBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            this.emailSubscriberDataAccess = new EmailSubscriberDataAccess(this.installAttributes, this.logger);
            this.itemBusiness = new ItemBusiness(this.installAttributes, this.logger);
        }

        public void Save(Models.EmailSubscriber.EmailSubscriber emailSubscriber)
        {
            // Zero or a negative ID inserts a new subscription; a positive ID updates the stored
            // one.
            if (emailSubscriber.EmailSubscriberID <= 0)
            {
                emailSubscriberDataAccess.Insert(emailSubscriber);
            }
            else
            {
                emailSubscriberDataAccess.Update(emailSubscriber);
            }
        }

        public List<Models.EmailSubscriber.EmailSubscriber> List(int itemID, EmailSubscriberType? type = null, bool? isActive = null)
        {
            return emailSubscriberDataAccess.List(itemID, type, isActive);
        }

        public void SendSubscriberEmail(EmailSubscriberType type, int itemID)
        { 
            var subscribers = this.List(itemID, type, true);

            foreach (var subscriber in subscribers)
            {
                // Only the product-available type has a sender, so subscribers of any other type
                // are skipped. An exception from one send ends the loop and later subscribers are
                // not emailed.
                if (subscriber.EmailTypeID == (int)EmailSubscriberType.ProductAvailable)
                {
                    SendProductAvaliableEmail(subscriber);
                }
            }
        }

        private void SendProductAvaliableEmail(Models.EmailSubscriber.EmailSubscriber emailSubscriber)
        {
            if (emailSubscriber == null)
            {
                throw new ArgumentNullException("emailSubscriber", "O formulário está vazio");
            }

            // An invalid address returns silently and leaves the subscription active.
            if (!Validation.IsValidEmail(emailSubscriber.Email))
            {
                return;
            }

            try
            {

                var item = itemBusiness.Get((int)emailSubscriber.ItemID);

                // With no stock the method returns before sending and the subscription stays
                // active, so a later call can try again.
                if (item.StockCurrent <= 0)
                {
                    return;
                }
                string templateFile = Application.GetEmailTemplate("Product\\ProductAvaliable.html", installAttributes.SourceId);
                var company = new CompanyConfigurationBusiness(this.installAttributes, this.logger).Get(1);

                // The Observation field fills the client-name placeholder.
                templateFile = templateFile.Replace("[ClientName]", emailSubscriber.Observation);
                templateFile = templateFile.Replace("[ProductName]", item.Name);
                templateFile = templateFile.Replace("[CompanyName]", company.AlternativeName);

                var domain = Application.GetEcommerceUrl(installAttributes.Domain, Application.GetEnvironment(), installAttributes.SourceId);

                // The link only lower-cases the e-commerce name and turns spaces into hyphens: the
                // name Blue Mug with ID 42 gives the domain followed by /produto/blue-mug-42.
                templateFile = templateFile.Replace("[LINK_URL]", string.Format("{0}/produto/{1}-{2}", domain, item.EcommerceName.Replace(" ", "-").ToLower(), item.ItemID));

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress(emailSubscriber.Email));

                List<Attachment> attachements = new List<Attachment>();

                var mailSubject = company.AlternativeName + " - aviso de disponibilidade de produto";

                Application.SendEmail(this.logger, emailConfig, mailSubject, templateFile, true, attachements);

                // The subscription is deactivated only after the send returns; Save updates it
                // when its ID is positive.
                emailSubscriber.Active = false;
                
                Save(emailSubscriber);
            }
            catch (Exception ex)
            {
                // Any failure in the lookup, template or sending is logged, then rethrown as an
                // ArgumentNullException carrying the original message.
                logger.WriteError(ex, nameof(EmailSubscriberBusiness) + " -- erro no metado SendProductAvaliableEmail");
                throw new ArgumentNullException("emailSubscriber", ex.Message);
            }
        }
    }
}
