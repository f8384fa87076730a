/*
 * Handles a Nexxera lead: emails its contents to fixed sales contacts and stores it as JSON
 * through the UpStore lead store. SaveLead sends the email first. No exception is caught here, so
 * a failed send stops the lead from being saved.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Nexxera;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace RalsaZo.Business.Partners
{
    public class NexxeraBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly RalsaZo.Business.UpStore.UpStoreBusiness upStoreBusiness;
        private readonly PartnersBusiness partnersBusiness;

        public NexxeraBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.upStoreBusiness = new RalsaZo.Business.UpStore.UpStoreBusiness(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        public bool SaveLead(NexxeraLead lead)
        {
            SendFormByEmail(lead);
            // The lead is stored as JSON built with JsonHelper.Serialize(lead, true), under the
            // Nexxera partner id.
            return upStoreBusiness.SaveUpStoreLead(PartnersEnum.Nexxera, JsonHelper.Serialize(lead, true));            
        }

        /// <summary>
        /// Each free-text field is HTML-encoded into its placeholder. The Email and Whatsapp flags
        /// become "Sim" or "Não".
        /// </summary>
        public void SendFormByEmail(NexxeraLead lead)
        {

            var emailTemplateContent = Application.GetEmailTemplate($@"UpStore\UpStoreNexxeraLead.html", installAttributes.SourceId);

            emailTemplateContent = emailTemplateContent.Replace("[Nome]", System.Net.WebUtility.HtmlEncode(lead.Name));
            emailTemplateContent = emailTemplateContent.Replace("[EmailContact]", System.Net.WebUtility.HtmlEncode(lead.EmailContact));
            emailTemplateContent = emailTemplateContent.Replace("[Phone]", System.Net.WebUtility.HtmlEncode(lead.Phone));
            emailTemplateContent = emailTemplateContent.Replace("[CompanyName]", System.Net.WebUtility.HtmlEncode(lead.CompanyName));
            emailTemplateContent = emailTemplateContent.Replace("[Assunto]", System.Net.WebUtility.HtmlEncode(lead.Subject));
            emailTemplateContent = emailTemplateContent.Replace("[Message]", System.Net.WebUtility.HtmlEncode(lead.Message));
            emailTemplateContent = emailTemplateContent.Replace("[Email]", lead.Email ? "Sim" : "Não");
            emailTemplateContent = emailTemplateContent.Replace("[Whatsapp]", lead.Whatsapp ? "Sim" : "Não");

            // For white-label installs, display:none is put at the start of the style attribute of
            // the "by" element, which hides it; this only works if the template has that exact
            // attribute text.
            if (installAttributes.IsWhiteLabel)
                emailTemplateContent = emailTemplateContent.Replace("class=\"by\" style=\"", "class=\"by\" style=\"display:none;");

            var content = EmailConfig.CreateFromAppSettings();
            content.FromAddress = new System.Net.Mail.MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
            content.ToAddressList = new List<MailAddress>() { new MailAddress("sales.support@reseller.example"), new MailAddress("contact@reseller.example") };

            // The subject carries the send date in dd/MM/yyyy, taken from the server's local
            // clock.
            var assunto = "[Novo lead Nexxera] " + DateTime.Now.ToString("dd/MM/yyyy");

            Application.SendEmail(logger, content, assunto, emailTemplateContent, true);
        }

    }

}
