/*
 * Holds SMTP connection settings and the sender and recipient addresses for an outgoing email.
 * Each address field is kept as MailAddress objects, with a string property that parses text into
 * them on set and joins their Address values back on get, so callers can use either form on the
 * same underlying field. Recipient strings accept several addresses separated by commas or
 * semicolons. CreateFromAppSettings builds an instance from configuration keys, filling the SMTP
 * settings through the constructor and then the sender through From.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace RalsaZo.Models.Common
{
    public class EmailConfig
    {
        public string SMTPHost { get; set; }
        public int SMTPPort { get; set; }
        public bool SMTPSSL { get; set; }
        public string SMTPUser { get; set; }
        public string SMTPPassword { get; set; }
        private MailAddress fromAddress;
        public string From { get { return GetEmailFromMailAddress(fromAddress); } set { SetEmailIntoMailAddress(ref fromAddress, value); } }
        public MailAddress FromAddress { get { return fromAddress; } set { fromAddress = value; } }
        public string FromRepresentative { get; set; }

        private List<MailAddress> toAddressList;
        public string To { get { return GetEmailFromMailAddressList(toAddressList); } set { SetEmailIntoMailAddressList(ref toAddressList, value); } }
        public List<MailAddress> ToAddressList { get { return toAddressList; } set { toAddressList = value; } }


        private List<MailAddress> ccAddressList;
        public string CC { get { return GetEmailFromMailAddressList(ccAddressList); } set { SetEmailIntoMailAddressList(ref ccAddressList, value); } }
        public List<MailAddress> CCAddressList { get { return ccAddressList; } set { ccAddressList = value; } }

        private List<MailAddress> bccAddressList;
        public string BCC { get { return GetEmailFromMailAddressList(bccAddressList); } set { SetEmailIntoMailAddressList(ref bccAddressList, value); } }
        public List<MailAddress> BCCAddressList { get { return bccAddressList; } set { bccAddressList = value; } }

        public string EmailTest { get; set; }


        public EmailConfig()
        {
            // The lists start empty, so the string getters return null and the list properties
            // stay non-null until a caller assigns null to them directly.
            toAddressList = new List<MailAddress>();
            ccAddressList = new List<MailAddress>();
            bccAddressList = new List<MailAddress>();
        }

        public EmailConfig(string smtpHost, int smtpPort, bool smtpSsl, string smtpUser, string smtpPassword)
        {
            toAddressList = new List<MailAddress>();
            ccAddressList = new List<MailAddress>();
            bccAddressList = new List<MailAddress>();

            this.SMTPHost = smtpHost;
            this.SMTPPort = smtpPort;
            this.SMTPSSL = smtpSsl;
            this.SMTPUser = smtpUser;
            this.SMTPPassword = smtpPassword;
        }

        /// <summary>
        /// The SMTP server and sender from the app settings (the given dictionary first).
        /// </summary>
        public static EmailConfig CreateFromAppSettings(Dictionary<string, string> appSettings = null)
        {
            // SMTPPort is read with 25 as its default. EmailFrom is assigned after construction
            // through From, so it is parsed into fromAddress like any other set.
            return new EmailConfig(RalsaZo.Library.Configuration.GetStringFromDictionary(appSettings, "SMTPHost"),
                RalsaZo.Library.Configuration.GetInt32FromDictionary(appSettings, "SMTPPort", 25),
                RalsaZo.Library.Configuration.GetBoolFromDictionary(appSettings, "SMTPSSL"),
                RalsaZo.Library.Configuration.GetStringFromDictionary(appSettings, "SMTPUser"),
                RalsaZo.Library.Configuration.GetStringFromDictionary(appSettings, "SMTPPassword"))
            {
                From = RalsaZo.Library.Configuration.GetStringFromDictionary(appSettings, "EmailFrom")
            };
        }

        private void SetEmailIntoMailAddress(ref MailAddress item, string email)
        {
            if (!string.IsNullOrEmpty(email))
                item = new MailAddress(email);
            else
                item = null;
        }

        private string GetEmailFromMailAddress(MailAddress item)
        {
            if (item == null)
                return null;
            else
                return item.Address;
        }

        private void SetEmailIntoMailAddressList(ref List<MailAddress> list, string text)
        {
            list = new List<MailAddress>();

            if (string.IsNullOrWhiteSpace(text))
                return;

            // Both ',' and ';' separate addresses; blank pieces from doubled or trailing
            // separators are skipped, and each piece is trimmed before parsing.
            string[] toAddress = text.Split(new[] { ',', ';' });
            foreach (string address in toAddress)
                if (!string.IsNullOrWhiteSpace(address))
                    list.Add(new MailAddress(address.Trim()));
        }

        private string GetEmailFromMailAddressList(List<MailAddress> list)
        {
            if (list == null || list.Count == 0)
                return null;

            return string.Join(",", list.Select(a => a.Address).ToArray());
        }

    }
}
