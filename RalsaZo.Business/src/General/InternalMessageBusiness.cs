/*
 * Keeps short internal message feeds as serialized CurrentMessages objects in an S3 bucket: one
 * object per user, one per install and one shared by all. Each write downloads the whole object,
 * changes it in memory and uploads it again, replacing what was there. A missing or unreadable
 * object counts as an empty feed. Adding a message keeps the five newest, and marking one read
 * keeps up to twenty read IDs.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library.Security;
using RalsaZo.Models.Common;
using RalsaZo.Models.General.InternalMessages;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaZo.Business.General
{
    public class InternalMessageBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// Bucket that holds every object here, read once from the "S3_MESSAGE_Bucket"
        /// configuration entry when the instance is built.
        /// </summary>
        private string bucketName;

        #region Constructor

        public InternalMessageBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            
            this.bucketName = Library.Configuration.GetString("S3_MESSAGE_Bucket");
        }

        #endregion Constructor

        #region Methods

        public void AddUserMessage(InternalMessage message, int userID)
        {
            this.WriteUserMessages(userID, message);
        }

        public void AddInstallMessage(InternalMessage message)
        {
            this.WriteInstallMessages(message);
        }

        /// <summary>
        /// Fills the two caller-owned lists and returns the feed's UserMessageGUID. That marker
        /// changes on every add and every read-mark, so callers can tell when the feed has changed.
        /// </summary>
        public string ReadUserMessages(int userID, List<InternalMessage> messages, List<string> readMessages)
        {
            return this.ReadMessages(this.GetUserFileName(userID), messages, readMessages);
        }

        public string ReadInstallMessages(List<InternalMessage> messages, List<string> readMessages)
        {
            return this.ReadMessages(this.GetInstallFileName(), messages, readMessages);
        }

        public string ReadGlobalMessages(List<InternalMessage> messages, List<string> readMessages)
        {
            return this.ReadMessages(this.GetGlobalFileName(), messages, readMessages);
        }

        /// <summary>
        /// Only the user's own object is updated. Marking a message from the install or global feed
        /// read here adds its ID to the user's ReadMessages list but sets no Read flag.
        /// </summary>
        public void WriteUserReadMessages(int userID, string messageID)
        {
            var userFileName = this.GetUserFileName(userID);
            var fileMessages = this.GetFileMessages(userFileName);
            this.UpdateReadMessages(fileMessages, messageID);
            this.WhiteMessagesToFile(fileMessages, userFileName);
        }

        public void WriteUserMessages(int userID, InternalMessage message)
        {
            var userFileName = this.GetUserFileName(userID);
            var fileMessages = this.GetFileMessages(userFileName);
            this.UpdateCurrentMessages(fileMessages, message);
            this.WhiteMessagesToFile(fileMessages, userFileName);
        }

        public void WriteInstallMessages(InternalMessage message)
        {
            var installFileName = this.GetInstallFileName();
            var fileMessages = this.GetFileMessages(installFileName);
            this.UpdateCurrentMessages(fileMessages, message);
            this.WhiteMessagesToFile(fileMessages, installFileName);
        }

        public void WriteGlobalMessages(InternalMessage message)
        {
            var globalFileName = this.GetGlobalFileName();
            var fileMessages = this.GetFileMessages(globalFileName);
            this.UpdateCurrentMessages(fileMessages, message);
            this.WhiteMessagesToFile(fileMessages, globalFileName);
        }

        #endregion

        #region Utils

        private string GetUserFileName(int userID)
        {
            // The object key is the RC4Helper.Encrypt result for a name holding the client and
            // user IDs, with the client ID as first argument, so each user of each client gets a
            // separate object.
            return RC4Helper.Encrypt(installAttributes.ClientId, string.Format("internal-user-messages-{0}-{1}", installAttributes.ClientId.ToString(), userID.ToString()));
        }

        private string GetInstallFileName()
        {
            return RC4Helper.Encrypt(installAttributes.ClientId, string.Format("internal-install-messages-{0}", installAttributes.ClientId.ToString()));
        }

        private string GetGlobalFileName()
        {
            // A fixed key, the same for every client and user, so all installs share one global
            // feed.
            return "aW50ZXJuYWwtZ2xvYmFsLW1lc3NhZ2Vz";
        }

        private string ReadMessages(string fileName, List<InternalMessage> messages, List<string> readMessages)
        {
            var fileMessages = this.GetFileMessages(fileName);

            if (fileMessages.Messages == null)
                fileMessages.Messages = new List<InternalMessage>();

            if (fileMessages.ReadMessages == null)
                fileMessages.ReadMessages = new List<string>();

            // Unread messages go in whole to messages, and read ones only by ID. The stored
            // ReadMessages list is not consulted, so whether a message counts as read comes from
            // its own Read flag.
            fileMessages.Messages.ForEach(m =>
            {
                if (!m.Read)
                    messages.Add(m);
                else
                    readMessages.Add(m.ID);
            });

            return fileMessages.UserMessageGUID;
        }

        private CurrentMessages GetFileMessages(string fileName)
        {
            // Any failure, such as an absent object on the first write or content that does not
            // deserialize, yields an empty feed instead of an exception.
            try
            {
                return AmazonHelper.DownloadText(this.bucketName, fileName).Deserialize<CurrentMessages>();
            }
            catch
            {
                return new CurrentMessages()
                {
                    Messages = new List<InternalMessage>(),
                    ReadMessages = new List<string>()
                };
            }
        }

        private void WhiteMessagesToFile(CurrentMessages currentMessages, string fileName)
        {
            var retString = currentMessages.Serialize();
            AmazonHelper.UploadText(this.bucketName, fileName, retString);
        }

        private void UpdateCurrentMessages(CurrentMessages currentMessages, InternalMessage message)
        {
            // The caller's message object is changed in place: it gets a new GUID ID and a
            // local-time creation stamp.
            message.ID = Guid.NewGuid().ToString();
            message.Create = DateTime.Now;

            if (currentMessages.Messages == null)
                currentMessages.Messages = new List<InternalMessage>();

            currentMessages.Messages.Add(message);

            // Keeps the five newest messages in their original order. With m1..m6, the in-place
            // Reverse gives m6..m1, Take(5) gives m6..m2, and the second Reverse restores m2..m6.
            if (currentMessages.Messages.Count > 5)
            {
                var messages = currentMessages.Messages;
                messages.Reverse();
                currentMessages.Messages = messages.Take(5).Reverse().ToList();
            }

            // The newest message's ID becomes the marker that ReadMessages returns.
            currentMessages.UserMessageGUID = message.ID;
        }

        private void UpdateReadMessages(CurrentMessages currentMessages, string messageID)
        {
            // A new marker is issued even when the ID matches no message.
            currentMessages.UserMessageGUID = Guid.NewGuid().ToString();

            if (currentMessages.Messages == null)
                currentMessages.Messages = new List<InternalMessage>();
            if (currentMessages.ReadMessages == null)
                currentMessages.ReadMessages = new List<string>();

            var message = currentMessages.Messages.FirstOrDefault(x => x.ID == messageID);

            if (message != null)
                message.Read = true;

            // The ID is added only if it is not listed yet, so repeated marks do not duplicate it.
            if (string.IsNullOrEmpty(currentMessages.ReadMessages.FirstOrDefault(x => x.Equals(messageID))))
                currentMessages.ReadMessages.Add(messageID);

            // Trimmed the same way as messages: the twenty most recently added IDs stay, oldest
            // first.
            if (currentMessages.ReadMessages.Count > 20)
            {
                var messages = currentMessages.ReadMessages;
                messages.Reverse();
                currentMessages.ReadMessages = messages.Take(20).Reverse().ToList();
            }
        }

        #endregion
    }
}
