/*
 * Builds an HTML notification from a partner sign-up form and emails it to a fixed partner inbox.
 * The template is loaded for the install source, and its placeholders are replaced with
 * HTML-encoded form values. The message is sent from an address derived from the install's domain
 * and source. Any failure is logged and then rethrown.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Models;
using RalsaZo.Models.B2cIntegration.ContabilidadeConsciente;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Reflection;

namespace RalsaZo.Business.Partners
{
    public class ContabilidadeConscienteBusiness
    {
        private readonly InstallAttributes _installAttributes;
        private readonly ILogger _logger;
        public ContabilidadeConscienteBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            _installAttributes = installAttributes;
            _logger = logger;
        }

        public void RegisterEmail(ContabilidadeConscienteEmail registerEmail)
        {
            try
            {
                var emailBody = Application.GetEmailTemplate(@"Partners\ContabilidadeConsciente.html", _installAttributes.SourceId);
                // Values are HTML-encoded before substitution so form input cannot add markup to
                // the email body; each Replace swaps every occurrence of its placeholder.
                emailBody = emailBody.Replace("[Name]", WebUtility.HtmlEncode(registerEmail.Name));
                emailBody = emailBody.Replace("[Email]", WebUtility.HtmlEncode(registerEmail.Email));
                emailBody = emailBody.Replace("[Phone]", WebUtility.HtmlEncode(registerEmail.Phone));

                var emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(_installAttributes.Domain, _installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress("info@accounting-partner.example"));

                List<Attachment> listFiles = new List<Attachment>();

                // The subject begins with the application name for this install source.
                var message = $"[{Application.GetApplicationName(_installAttributes.SourceId)} Contato RalsaZo - Contabilidade Consciente]";
                Application.SendEmail(_logger, emailConfig, message, emailBody, true, listFiles);
            }
            catch (Exception ex)
            {
                // The full exception is logged here because the exception thrown next keeps only
                // its message text.
                _logger.WriteError(ex, "Contabilidade Consciente -- erro no metado SendeRegisterEmail()", null, MethodBase.GetCurrentMethod());
                throw new ArgumentNullException("registerEmail", ex.Message);
            }
        }
    }
}
