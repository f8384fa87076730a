/*
 * Starts a database-clear request for the current install. It loads the install record and
 * requires it and its email to exist. It then stores a new token with the requester's IP and
 * browser through a stored procedure, and emails a confirmation whose placeholders are filled from
 * install data and two URLs. GetUrlInstall and GetUrlConfirmClearDatabase read their base values
 * from the logger's app settings when there are any, and from application configuration otherwise.
 */
using RalsaZo.Library.Models;
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.RalsaZoMain;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using RalsaZo.Utils;
using RalsaZo.Library;

namespace RalsaZo.Business.Configuration
{
    public class ClearDatabaseBusiness
    {
        #region Constructors

        public ClearDatabaseBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods
        /// <summary>
        /// The result comes back only after the token is stored and the email is sent. A failure in
        /// either step is rethrown as InvalidOperationException wrapping the original. Because the
        /// insert runs first, an email failure leaves the token already recorded.
        /// </summary>
        public ClearDatabaseResult RequestClear(string requestIpAddress, string requestUserAgent)
        {
            RalsaZoMainDataAccess dataAccess = new RalsaZoMainDataAccess(installAttributes, logger);
            Install install = dataAccess.Get(installAttributes.ClientId);

            #region Validações

            // Both checks stop the request before any token is generated or stored.
            if (install == null)
            {
                throw new InvalidOperationException($"Registro da instalação id_omega={installAttributes.ClientId} não encontrado na tb_install");
            }
            if (install.Email == null)
            {
                throw new InvalidOperationException($"Informar o seu email em  Configuração > Empresa > Dados Gerais. Para finalizar a sua solicitação de limpeza dos dados");
            }

            #endregion

            // Default GUID text is 36 characters with hyphens; the upper-cased value is stored,
            // written into the body as [token] and appended to the confirmation URL.
            string cleanDatabaseToken = Guid.NewGuid().ToString().ToUpper();
            try
            {
                dataAccess.ClearDatabaseInsert(cleanDatabaseToken, install.Email, $"IP: {requestIpAddress} -- Browser: {requestUserAgent}");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao executar SP: \"ClearDatabaseInsert\" -- {ex.Message}", ex);
            }

            try
            {
                string emailBodyText = Application.GetEmailTemplate("ClearDatabaseRequest.html", installAttributes.SourceId);
                // Replace swaps every occurrence of each placeholder, and a null install value
                // simply removes the placeholder instead of throwing.
                emailBodyText = emailBodyText.Replace("[name]", install.Name);
                emailBodyText = emailBodyText.Replace("[domain]", install.Domain);

                var urlInstall = GetUrlInstall(install.Domain);
                emailBodyText = emailBodyText.Replace("[urlInstall]", urlInstall);

                emailBodyText = emailBodyText.Replace("[email]", install.Email);
                emailBodyText = emailBodyText.Replace("[installID]", install.InstallID.ToString());
                emailBodyText = emailBodyText.Replace("[company]", install.Company);
                // GetNow is read separately for the date and for the date-time, both in
                // day/month/year order.
                emailBodyText = emailBodyText.Replace("[date]", installAttributes.GetNow().ToString("dd/MM/yyyy"));
                emailBodyText = emailBodyText.Replace("[dateTime]", installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss"));
                emailBodyText = emailBodyText.Replace("[token]", cleanDatabaseToken);
                var urlConfirmClear = GetUrlConfirmClearDatabase(cleanDatabaseToken);
                emailBodyText = emailBodyText.Replace("[urlConfirmClear]", urlConfirmClear);

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
                // The install's email, with Name as display name, is added to whatever recipients
                // CreateFromAppSettings already put in the list.
                emailConfig.ToAddressList.Add(new MailAddress(install.Email, install.Name));
                var attachmentList = new List<Attachment>();

                string subject = "[" + Application.GetApplicationName(installAttributes.SourceId) + "] Confirmação para Apagar Dados";
                Application.SendEmail(logger, emailConfig, subject, emailBodyText, true, attachmentList);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao enviar por e-mail a solicitação de limpeza de dados -- {ex.Message}", ex);
            }

            ClearDatabaseResult result = new ClearDatabaseResult();
            result.InstallID = install.InstallID;
            result.Domain = install.Domain;
            result.Email = install.Email;
            return result;
        }

        public string GetUrlConfirmClearDatabase(string token)
        {
            // With no logger or an empty AppSettings dictionary, UrlRegister comes from
            // application configuration; otherwise from the logger's dictionary. GetUrlInstall
            // uses the same rule.
            string urlBase = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? RalsaZo.Library.Configuration.GetString("UrlRegister", null, true) : RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "UrlRegister", null, true);
            // Example: base B and token T give B/clearDatabase?token=T.
            urlBase = $"{urlBase}/{"clearDatabase"}?token={token}";
            return urlBase;
        }

        public string GetUrlInstall(string domain)
        {
            string urlBase = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? RalsaZo.Library.Configuration.GetString("UrlInstall", null, true) : RalsaZo.Library.Configuration.GetStringFromDictionary(logger.AppSettings, "UrlInstall", null, true);
            // The configured value is a template: with 'X/[domain]' and domain 'shop' the result
            // is 'X/shop'.
            urlBase = urlBase.Replace("[domain]", domain);
            return urlBase;
        }

        #endregion

        #region Fields

        InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion
    }
}
