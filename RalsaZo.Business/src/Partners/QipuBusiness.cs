/*
 * Handles the accountant-question feature. The query methods pass an order ID to a new
 * QipuDataAccess created on each call. SendQuestionEmail mails a question, together with company
 * and user details, to a recipient list that depends on the environment. Nothing is cached between
 * calls.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Qipu;
using RalsaZo.Utils;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Text;
using Dapper;

namespace RalsaZo.Business.Partners
{
    public class QipuBusiness
    {
        private readonly InstallAttributes InstallAttributes;
        private readonly ILogger Logger;

        public QipuBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.InstallAttributes = installAttributes;
            this.Logger = logger;
        }

        /// <summary>
        /// Each call builds its own data access object with the stored install attributes and
        /// logger; the lookup, the insert and the existence check are all keyed by the order ID.
        /// </summary>
        public UserEmailInformation GetUserQuestionAccountant(int orderID)
        {
            var qipuDataAccess = new QipuDataAccess(InstallAttributes, Logger);

            return qipuDataAccess.UserQuestionAccountantGet(orderID);
        }

        public void SaveQuestionAccountant(string question, string phone, int orderID)
        {
            var qipuDataAccess = new QipuDataAccess(InstallAttributes, Logger);

            qipuDataAccess.QuestionAccountantInsert(question, phone, orderID);
        }

        public bool CheckExistsQuestion(int orderID)
        {
            var qipuDataAccess = new QipuDataAccess(InstallAttributes, Logger);

            return qipuDataAccess.CheckExistsQuestion(orderID);
        }

        /// <summary>
        /// Only sends the question by email and does not store it; storing is done separately by
        /// SaveQuestionAccountant.
        /// </summary>
        public void SendQuestionEmail(string question, string phone)
        {
            var emailConfig = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings();

            var company = new Business.Person.CompanyBusiness(InstallAttributes, Logger).Get(false);
            // Loads the user with ID 1, whose name appears in the footer as the responsible
            // person.
            var user = new Business.Security.UserBusiness(InstallAttributes, Logger).Get(1);

            // The company's email is used as the representative sender unless the configured From
            // address lacks the expected domain, in which case a fixed no-reply address replaces
            // it.
            emailConfig.FromRepresentative = company.Email;

            if (!emailConfig.From.Contains("vendor.example"))
            {
                emailConfig.FromRepresentative = "noreply@erp.vendor.example";
            }

            // The Development environment sends to a single recipient; every other environment
            // sends to five fixed addresses.
            if (Application.GetEnvironment() == ApplicationEnvironmentEnum.Development)
            {
                emailConfig.ToAddressList.Add(new MailAddress("developer@vendor.example"));
            }
            else
            {
                emailConfig.ToAddressList.Add(new MailAddress("accountant@partner.example"));
                emailConfig.ToAddressList.Add(new MailAddress("support@vendor.example"));
                emailConfig.ToAddressList.Add(new MailAddress("manager@vendor.example"));
                emailConfig.ToAddressList.Add(new MailAddress("questions@accounting.example"));
                emailConfig.ToAddressList.Add(new MailAddress("fiscal@partner.example"));
            }

            var subject = new StringBuilder();
            subject.Append("Pergunte ao Contador");

            var body = new StringBuilder();
            body.Append("<h1>Pergunta:</h1>");
            // The question and phone are HTML-encoded before being put into the HTML.
            body.Append($"<p>{System.Net.WebUtility.HtmlEncode(question)}</p>");

            body.Append("<br />");

            body.Append("<br />");
            body.Append("<footer>");
            // Each company name field falls back to "Não Informado" when it is null, while the
            // user name is written as it is.
            body.Append($"<p><strong> Razão social:</strong> {company.Name ?? "Não Informado"}</p>");
            body.Append("<br />");
            body.Append($"<p><strong>Nome fantasia:</strong> {company.AlternativeName ?? "Não Informado"}</p>");
            body.Append("<br />");
            body.Append($"<p><strong>Nome do responsável:</strong> {user.Name}</p>");
            body.Append("<br />");
            body.Append($"<p><strong>Telefone:</strong> {System.Net.WebUtility.HtmlEncode(phone) ?? "Não Informado"}</p>");
            body.Append("</footer>");

            // Delivery, and any handling of delivery failures, is left to Application.SendEmail,
            // which receives the logger.
            Application.SendEmail(Logger, emailConfig, subject.ToString(), body.ToString());
        }
    }
}
