/*
 * Records a partner sales lead by emailing the submitted form to a fixed partner mailbox and
 * storing the lead as JSON through the UpStore business layer. SaveLead sends the email before
 * saving, so an exception while sending stops the lead from being stored. The boolean result comes
 * only from the save.
 */
using RalsaZo.Business.UpStore;
using RalsaZo.Erp.Interfaces.Logging;
using System;
using RalsaZo.Models.Partners.Prontto;
using RalsaZo.Models.Common;
using RalsaZo.Library.Models;
using System.Net;
using System.Net.Mail;
using RalsaZo.Utils;
using RalsaZo.Models.Partners;

namespace RalsaZo.Business.Partners
{
    public class PronttoBusiness
    {
        #region - Properties -

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        private readonly UpStoreBusiness upStoreBusiness;
        #endregion - Properties -

        #region - Constructors -

        public PronttoBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.upStoreBusiness = new UpStoreBusiness(installAttributes, logger);
        }
        #endregion - Constructors -

        #region - Methods -

        public bool SaveLead(PronttoLead lead)
        {
            SendFormByEmail(lead);
            return upStoreBusiness.SaveUpStoreLead(PartnersEnum.Prontto, JsonHelper.Serialize(lead, true));
        }

        public void SendFormByEmail(PronttoLead lead)
        {

            // The template is selected by source ID. The install's client ID is inserted as plain
            // text, and the lead's text fields are HTML-encoded before insertion.
            var body = Application.GetEmailTemplate("UpStore\\UpStorePronttoBudget.html", this.installAttributes.SourceId);
            body = body.Replace("[InstallID]", this.installAttributes.ClientId.ToString());

            body = body.Replace("[CompanyName]", WebUtility.HtmlEncode(lead.CompanyName));
            body = body.Replace("[CNPJ]", WebUtility.HtmlEncode(lead.CNPJ));
            body = body.Replace("[EmployeesNumber]", WebUtility.HtmlEncode(lead.EmployeesNumber.ToString()));
            body = body.Replace("[ResponsibleName]", WebUtility.HtmlEncode(lead.ResponsibleName));
            body = body.Replace("[Email]", WebUtility.HtmlEncode(lead.Email));
            body = body.Replace("[Phone]", WebUtility.HtmlEncode(lead.Phone));


            var emailConfig = EmailConfig.CreateFromAppSettings();
            var email = "prontto@partners.example";
            // The same fixed address is used as both sender and recipient.
            emailConfig.From = email;
            emailConfig.To = email;

            // The subject carries the current local date formatted as day/month/year.
            var subject = $"[Novo lead Prontto] {DateTime.Now.ToString("dd/MM/yyyy")}";
            Application.SendEmail(this.logger, emailConfig, subject, body, true);
        }
        #endregion - Methods -
    }
}
