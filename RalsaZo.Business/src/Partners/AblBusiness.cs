/*
 * Sends a contact-form submission for the Abl partner as an HTML email. RegisterEmail fills an
 * email template with the submitted fields, addresses it from the client's redirect address to a
 * fixed recipient and hands it to Application.SendEmail. Any failure is logged and rethrown.
 */
using RalsaZo.Business.Partners.FidelityProgram;
using RalsaZo.Library;
using RalsaZo.Library.Models;
using RalsaZo.Models.B2cIntegration.Abl;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FidelityProgram;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace RalsaZo.Business.Partners
{
    public class AblBusiness
    {
        private readonly InstallAttributes _installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger _logger;

        public AblBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            _installAttributes = installAttributes;
            _logger = logger;
        }

        public void RegisterEmail(AblRegisterEmail registerEmail)
        {
            try
            {
                var body = Application.GetEmailTemplate("Partners\\Abl.html", _installAttributes.SourceId);

                // Each value is HTML-encoded before substitution, so characters such as < or & in
                // user input show up as text in the message rather than as markup.
                body = body.Replace("[Name]", WebUtility.HtmlEncode(registerEmail.Name));
                body = body.Replace("[Email]", WebUtility.HtmlEncode(registerEmail.Email));
                body = body.Replace("[Phone]", WebUtility.HtmlEncode(registerEmail.Phone));
                body = body.Replace("[CompanyName]", WebUtility.HtmlEncode(registerEmail.CompanyName));
                body = body.Replace("[Subject]", WebUtility.HtmlEncode(registerEmail.Subject));
                body = body.Replace("[Message]", WebUtility.HtmlEncode(registerEmail.Message));

                // Cria E-mail
                var emailConfig = EmailConfig.CreateFromAppSettings();

                emailConfig.FromAddress =
                    new MailAddress(Application.GetEmailRedirectClient(_installAttributes.Domain,
                        _installAttributes.SourceId));
                emailConfig.ToAddressList.Add(new MailAddress("contato@parceiro.example"));
                var attachments = new List<Attachment>();

                // If the application name were "Shop", the subject would read "[Shop Contato
                // RalsaZo - Abl]".
                var subject = "[" + Application.GetApplicationName(_installAttributes.SourceId) +
                              " Contato RalsaZo - Abl]";
                Application.SendEmail(_logger, emailConfig, subject, body, true, attachments);
            }
            catch (Exception ex)
            {
                // Whatever went wrong inside the try, whether loading the template or sending the
                // mail, the caller receives an ArgumentNullException naming registerEmail that
                // carries only the original message; the full exception is kept only in the log.
                _logger.WriteError(ex, "Abl -- erro no metado SendeRegisterEmail()", null, System.Reflection.MethodInfo.GetCurrentMethod());
                throw new ArgumentNullException("registerEmail", ex.Message);
            }
        }
    }
}
