/*
 * Sends one e-mail, blocking or awaited, built from an EmailConfig plus the caller's subject, body
 * and attachments. Both entry points share CreateClient, which sets host, port, SSL and an
 * optional login, and CreateMessage, which fills sender, reply-to, recipients and attachments.
 * Client and message are disposed when sending ends, and since disposing a MailMessage disposes
 * its attachments, the caller's attachments can't be reused afterwards.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using RalsaZo.Models.Common;

namespace RalsaZo.Library
{
    /// <summary>
    /// Sends an e-mail through the SMTP server the EmailConfig names.
    /// </summary>
    public static class Mail
    {
        public static void Send(EmailConfig config, string subject, string message, bool isHTML = false, List<Attachment> attachments = null)
        {
            using (var client = CreateClient(config))
            using (var mail = CreateMessage(config, subject, message, isHTML, attachments))
            {
                client.Send(mail);
            }
        }

        public static async Task SendAsync(EmailConfig config, string subject, string message, bool isHTML = false, List<Attachment> attachments = null)
        {
            using (var client = CreateClient(config))
            using (var mail = CreateMessage(config, subject, message, isHTML, attachments))
            {
                // Awaiting inside the using blocks keeps client and message alive until the send
                // completes; leaving the blocks earlier would dispose them mid-send.
                await client.SendMailAsync(mail);
            }
        }

        private static SmtpClient CreateClient(EmailConfig config)
        {
            var client = new SmtpClient(config.SMTPHost, config.SMTPPort) { EnableSsl = config.SMTPSSL };
            // Credentials are set only when a user name is given; otherwise the client has none
            // and sends without logging in.
            if (!string.IsNullOrEmpty(config.SMTPUser))
                client.Credentials = new NetworkCredential(config.SMTPUser, config.SMTPPassword);
            return client;
        }

        private static MailMessage CreateMessage(EmailConfig config, string subject, string message, bool isHTML, List<Attachment> attachments)
        {
            var mail = new MailMessage { From = config.FromAddress, Subject = subject, Body = message, IsBodyHtml = isHTML };
            // FromRepresentative, when set, becomes the reply-to address; MailAddress throws
            // FormatException on a malformed one.
            if (!string.IsNullOrEmpty(config.FromRepresentative))
                mail.ReplyToList.Add(new MailAddress(config.FromRepresentative));
            // The null-conditional calls skip any list that is null, so To, CC and Bcc may each
            // stay empty.
            config.ToAddressList?.ForEach(mail.To.Add);
            config.CCAddressList?.ForEach(mail.CC.Add);
            config.BCCAddressList?.ForEach(mail.Bcc.Add);
            attachments?.ForEach(mail.Attachments.Add);
            return mail;
        }
    }
}
