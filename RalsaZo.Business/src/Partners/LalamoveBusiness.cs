/*
 * Turns a partner registration form into an HTML email sent to a fixed partner contact, then
 * stores the form as JSON in the partner's saved configuration. A null form is rejected before any
 * work. Otherwise the template for the install source is filled with HTML-encoded fields, sent,
 * and persisted, in that order. Any failure inside the send-and-save block is logged and then
 * rethrown.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Lalamove;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Reflection;

namespace RalsaZo.Business.Partners
{
    public class LalamoveBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// Both collaborators are created here from the same install attributes and logger, so they
        /// act on the same install as this class.
        /// </summary>
        public LalamoveBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        public void SendLalamoveEmail(Register register)
        {
            // Checked outside the try so a null form gets this message directly instead of going
            // through the logging handler.
            if (register == null)
            {
                throw new ArgumentNullException("register", "O formulário está vazio!");
            }

            try
            {
                var emailBody = Application.GetEmailTemplate(@"Partners\Lalamove.html", installAttributes.SourceId);
                emailBody = emailBody.Replace("[Name]", WebUtility.HtmlEncode(register.Name));
                emailBody = emailBody.Replace("[Occupation]", WebUtility.HtmlEncode(register.Occupation));
                emailBody = emailBody.Replace("[Email]", WebUtility.HtmlEncode(register.Email));
                // Form field names differ from some placeholders: Telephone fills [Phone] and
                // TransportItem fills [Item].
                emailBody = emailBody.Replace("[Phone]", WebUtility.HtmlEncode(register.Telephone));
                emailBody = emailBody.Replace("[CompanyName]", WebUtility.HtmlEncode(register.CompanyName));
                emailBody = emailBody.Replace("[CompanySegment]", WebUtility.HtmlEncode(register.CompanySegment));
                emailBody = emailBody.Replace("[Item]", WebUtility.HtmlEncode(register.TransportItem));

                var emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress("partner.contact@courier-partner.example"));

                List<Attachment> listFiles = new List<Attachment>();

                var message = $"[{Application.GetApplicationName(installAttributes.SourceId)}] Contato RalsaZo - Lalamove";
                Application.SendEmail(logger, emailConfig, message, emailBody, true, listFiles);

                // Runs only after the email call returns without throwing, so a failed send leaves
                // the saved configuration unchanged.
                partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Lalamove, JsonHelper.Serialize(register));
            }
            catch (Exception ex)
            {
                // The whole exception is logged because the rethrown exception carries only the
                // original message.
                logger.WriteError(ex, "Erro no método SendLalamoveEmail()", null, MethodBase.GetCurrentMethod());
                throw new ArgumentNullException("register", ex.Message);
            }
        }


    }
}
