/*
 * Starts a request to wipe an install's data. It loads the install from the central database,
 * stores a confirmation token there and emails the install's address a message built from a
 * template, with links to the install and to a confirmation page. The two URL helpers read their
 * base values from the logger's AppSettings when it has entries, otherwise from the application
 * configuration. Failures while storing or emailing are rethrown as InvalidOperationException,
 * with the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using RalsaZo.Library;
using System.Net.Mail;
using RalsaZo.DataAccess;
using RalsaZo.Library.Models;
using RalsaZo.Models.Configuration;

namespace RalsaZo.Business.Configuration
{
    public class DeleteDatabaseBusiness
    {
        private RalsaZo.Models.Common.InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        public DeleteDatabaseBusiness(RalsaZo.Models.Common.InstallAttributes installAttributes, RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Gravar a solicitação de limpeza de dados na base central e enviar por email para confirmar a exclusão dos dados
        /// </summary>
        public DeleteDatabaseResult RequestDelete(string requestIpAddress, string requestUserAgent)
        {
            //pesquisar instalação não pode ser cache
            var mainDA = new RalsaZoMainDataAccess(installAttributes, this.logger);
            // Looked up by ClientId; a missing record or a null email stops the request before
            // anything is stored.
            var install = mainDA.Get(this.installAttributes.ClientId);

            //Efetuar validações necessárias
            if (install == null)
                throw new InvalidOperationException($"Registro da instalação id_omega={installAttributes.ClientId} não encontrado na tb_install");

            if (install.Email == null)
                throw new InvalidOperationException($"Informar o seu email em  Configuração > Empresa > Dados Gerais. Para finalizar a sua solicitação de exclusão da instalação");

            //Gerar token para confirmação
            var token = System.Guid.NewGuid().ToString().ToUpper();

            //Gravar a solitação na base central
            try
            {
                // The token, the email and a note with the caller's IP and user agent are stored
                // before the email is built. A failure in the email step below therefore leaves
                // this request recorded. The token is an uppercase GUID string of 36 characters
                // with hyphens.
                mainDA.DeleteDatabaseInsert(token, install.Email, $"IP: {requestIpAddress} -- Browser: {requestUserAgent}");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao executar SP: \"DeleteDatabaseInsert\" -- {ex.Message}", ex);
            }

            //Gerar o email de confirmação
            try
            {
                var bodyEmail = Application.GetEmailTemplate("DeleteDatabaseRequest.html", installAttributes.SourceId);

                // string.Replace with a null value removes the placeholder, so a null Name, Domain
                // or Company leaves that spot blank.
                bodyEmail = bodyEmail.Replace("[name]", install.Name);
                bodyEmail = bodyEmail.Replace("[domain]", install.Domain);
                var urlInstall = GetUrlInstall(install.Domain);
                bodyEmail = bodyEmail.Replace("[urlInstall]", urlInstall);
                bodyEmail = bodyEmail.Replace("[email]", install.Email);
                bodyEmail = bodyEmail.Replace("[installID]", install.InstallID.ToString());
                bodyEmail = bodyEmail.Replace("[company]", install.Company);
                // Both dates come from installAttributes.GetNow and are formatted day first.
                bodyEmail = bodyEmail.Replace("[date]", installAttributes.GetNow().ToString("dd/MM/yyyy"));
                bodyEmail = bodyEmail.Replace("[dateTime]", installAttributes.GetNow().ToString("dd/MM/yyyy HH:mm:ss"));
                bodyEmail = bodyEmail.Replace("[token]", token);

                // The same token appears in the text and in the confirmation link.
                var urlConfirmDelete = GetUrlConfirmDeleteDatabase(token);
                bodyEmail = bodyEmail.Replace("[urlConfirmDelete]", urlConfirmDelete);
                                 
                var config = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings(null);
                // MailAddress throws on a malformed address, and the catch below wraps that like
                // any other send failure.
                config.ToAddressList.Add(new MailAddress(install.Email, install.Name));

                // Sent as HTML with no attachments; the subject carries the application name for
                // the install's source.
                Utils.Application.SendEmail(logger, config, $"[{Application.GetApplicationName(installAttributes.SourceId)}] Confirmação para Apagar Dados", bodyEmail, true, new List<Attachment>());
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao enviar por e-mail a solicitação de limpeza de dados -- {ex.Message}", ex);
            }

            // Reached only when both the insert and the email succeed.
            return new DeleteDatabaseResult
            {
                InstallID = install.InstallID,
                Domain = install.Domain,
                Email = install.Email
            };
        }

        /// <summary>
        /// url de confirmação para deletar a base
        /// </summary>
        public string GetUrlConfirmDeleteDatabase(string token)
        {
            // Falls back to Library.Configuration when there is no logger or its AppSettings is
            // null or empty; otherwise only the dictionary is read.
            var urlAuthorizationServer = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Library.Configuration.GetString("UrlRegister") : Library.Configuration.GetStringFromDictionary(logger.AppSettings, "UrlRegister");

            // The GUID token holds only hex digits and hyphens, so it is appended without
            // escaping, giving {UrlRegister}/DeleteDatabase/Index?token=... .
            urlAuthorizationServer = $"{urlAuthorizationServer}/DeleteDatabase/Index?token={token}";

            return urlAuthorizationServer;
        }

        /// <summary>
        /// url do install
        /// </summary>
        public string GetUrlInstall(string domain)
        {
            var urlInstall = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Library.Configuration.GetString("UrlInstall") : Library.Configuration.GetStringFromDictionary(logger.AppSettings, "UrlInstall");

            // UrlInstall is a template whose [domain] placeholder takes the domain; a setting
            // without the placeholder is returned unchanged.
            urlInstall = urlInstall.Replace("[domain]", domain);            
            
            return urlInstall;
        }
    }
}
