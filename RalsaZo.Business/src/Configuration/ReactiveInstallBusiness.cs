/*
 * Handles a request to reactivate a deleted installation. It looks up the install record for the
 * client ID, stores a fresh token against the install's email together with the requester's IP and
 * browser, then mails the install owner a confirmation link that carries the token. Because the
 * steps run in that order, the token row exists before the email is attempted and is not removed
 * if sending fails. Failures in the store and email steps are rethrown as
 * InvalidOperationException wrapping the original exception.
 */
using RalsaZo.DataAccess;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace RalsaZo.Business.Configuration
{
    public class ReactiveInstallBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ReactiveInstallBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #region Request Reactive
        public ReactiveInstallResult RequestReactive(string requestIpAddress, string requestUserAgent)
        {
            RalsaZoMainDataAccess ralsaZoMainDataAccess = new RalsaZoMainDataAccess(installAttributes, logger);
            Models.RalsaZoMain.Install ralsaZoMainInstall = ralsaZoMainDataAccess.Get(installAttributes.ClientId);

            if (ralsaZoMainInstall == null)
                throw new InvalidOperationException($"Registro da instalação id_omega={installAttributes.ClientId} não encontrado na tb_install");

            //gerar um novo token
            string token = Guid.NewGuid().ToString().ToUpper();
            
            try
            {
                //inserir o token no banco
                ralsaZoMainDataAccess.ReactiveInstallInsert(token, ralsaZoMainInstall.Email, $"IP: {requestIpAddress} -- Browser: {requestUserAgent}");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao executar SP: \"ReactiveInstallInsert\" -- {ex.Message}", ex);
            }

            try
            {
                //gerar o e-mail de solicitação de reativação
                string body = Application.GetEmailTemplate("ReactiveEmail.html", this.installAttributes.SourceId);
                // Placeholders are filled by plain string substitution on the template chosen by
                // SourceId, so a placeholder missing from the template is simply left unchanged.
                body = body.Replace("[name]", ralsaZoMainInstall.Name);
                body = body.Replace("[DeletedDate]", Convert.ToString(ralsaZoMainInstall.DeletedDate));
                body = body.Replace("[DeletedReason]", ralsaZoMainInstall.DeleteReason);
                body = body.Replace("[Horas]", "4");
                body = body.Replace("[Domain]", ralsaZoMainInstall.Domain);

                string UrlConfirmReactive = GetUrlConfirmReactiveInstall(token);
                body = body.Replace("[urlReactiveConfirm]", UrlConfirmReactive);

                // The recipient is the install's own email and name, and the attachment list stays
                // empty.
                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings(null);
                emailConfig.ToAddressList.Add(new MailAddress(ralsaZoMainInstall.Email, ralsaZoMainInstall.Name));

                List<Attachment> attachments = new List<Attachment>();

                string subject = $"[{Application.GetApplicationName(this.installAttributes.SourceId)}] {ralsaZoMainInstall.Name}, Reativação de Conta RalsaZo!";
                Application.SendEmail(logger, emailConfig, subject, body, true, attachments);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Erro ao enviar por e-mail a solicitação de Reativação da Instalação -- {ex.Message}", ex);
            }

            return new ReactiveInstallResult()
            {
                InstallID = ralsaZoMainInstall.InstallID,
                Domain = ralsaZoMainInstall.Domain,
                Email = ralsaZoMainInstall.Email,
            };
        }

        public string GetUrlConfirmReactiveInstall(string token)
        {
            // The base address comes from the logger's AppSettings when the logger and a non-empty
            // dictionary exist, and otherwise from the general configuration. The token is then
            // appended, giving {base}/reactiveInstall?token={token}.
            string UrlRegister = logger == null || logger.AppSettings == null || logger.AppSettings.Count < 1 ? Library.Configuration.GetString("UrlRegister", null, true) : Library.Configuration.GetStringFromDictionary(logger.AppSettings, "UrlRegister", null, true);
            UrlRegister = $"{UrlRegister}/reactiveInstall?token={token}";
            return UrlRegister;
        }
        #endregion
    }
}
