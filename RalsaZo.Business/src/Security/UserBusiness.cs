/*
 * User account operations for the current install: reading and saving users, changing profiles,
 * storing hashed passwords, and issuing and checking email verification codes. Before a login
 * reaches UserDataAccess in the save paths, it is RC4-encrypted with the install's ClientId as the
 * key, so stored logins only match values encrypted the same way. UserVerificationCodeSet stores a
 * code and then calls SendConfirmationCode, which fills the ConfirmationCode.html template for the
 * install's source and sends it. VerificationCodeCheck looks the user up by email and then checks
 * the stored code.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Person;
using RalsaZo.Library.Security;
using RalsaZo.DataAccess.Security;
using RalsaZo.Utils;
using RalsaZo.Models.Common;
using RalsaZo.Common.Models;
using Models = RalsaZo.Models;
using RalsaZo.Erp.Interfaces.Logging;
using System.Net.Mail;
using System.Net.Mime;
using System.IO;

namespace RalsaZo.Business.Security
{
    public class UserBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public UserBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void UpdateBasicInformation(Models.Security.User user)
        {
            // Login is encrypted in place, so the caller's object keeps the encrypted value
            // afterwards. It must arrive in plain text, or it will be encrypted a second time.
            user.Login = RC4Helper.Encrypt(installAttributes.ClientId, user.Login);
            new UserDataAccess(installAttributes, logger).UpdateBasicInformation(user);
        }

        public void UpdateUserImage(Models.Security.User user)
        {
            new UserDataAccess(installAttributes, logger).UpdateUserImage(user);
        }

        public Models.Person.User Get(int userID)
        {
            return new UserDataAccess(installAttributes, logger).Get(userID);
        }

        public Models.Person.UserAndPassword GetUserAndPassword(int userID)
        {
            return new UserDataAccess(installAttributes, logger).GetUserAndPassword(userID);
        }

        public Models.Person.User Save(User user, bool userRecreate = false)
        {
            // Login is required for both insert and update; a null or empty value throws before
            // any database call.
            if (string.IsNullOrEmpty(user.Login))
            {
                throw new ArgumentNullException("Login", "Login não preenchido");
            }

            // A UserID of 0 marks a new user; any other value is treated as an existing record.
            if (user.UserID == 0) //insert
            {
                if (string.IsNullOrEmpty(user.Password))
                {
                    throw new ArgumentNullException("Password", "Senha não preenchida");
                }

                // Only on insert is the login trimmed and lowercased before encryption. On update
                // it is encrypted as given, so a differently cased or padded login there yields a
                // different cipher text.
                user.Login = user.Login.Trim().ToLower();
                user.Password = user.Password.Trim();

                //RC4 criptografa uma string em uma sequência de caracteres aleatórios. 
                //Para o mesmo texto de entrada e chave, retorna um Cypherkey com a mesma sequência de caracteres a cada vez, que pode ser descriptado no texto de entrada. 
                user.Login = RC4Helper.Encrypt(installAttributes.ClientId, user.Login);
                user = new UserDataAccess(installAttributes, logger).Insert(user, userRecreate);
            }
            else //update
            {
                // Same in-place encryption as on insert; the returned user comes from the data
                // layer, not the object passed in.
                user.Login = RC4Helper.Encrypt(installAttributes.ClientId, user.Login);
                user = new UserDataAccess(installAttributes, logger).Update(user);
            }

            return user;
        }

        public List<Models.Person.User> List()
        {
            return new UserDataAccess(installAttributes, logger).List();
        }

        public List<Models.Person.User> ListUnchanged()
        {
            return new UserDataAccess(installAttributes, logger).ListUnchanged();
        }

        public void SaveUserImageUrl(int userID, string imageUrl)
        {
            new UserDataAccess(installAttributes, logger).UpdateUserImageUrl(userID, imageUrl);
        }

        public void ChangeUsersProfile(int currentProfileID, int newProfileID)
        {
            new UserDataAccess(installAttributes, logger).ChangeUsersProfile(currentProfileID, newProfileID);
        }

        public void UserVerificationCodeSet(User user, string verificationCode, string requestName)
        {
            // The code is stored before the email is sent, so if sending throws, the stored code
            // remains.
            new UserDataAccess(installAttributes, logger).UserVerificationCodeSet(user.UserID, verificationCode);

            SendConfirmationCode(requestName, user.Email, verificationCode);
        }

        public bool UserVerificationCodeCheck(User user, string verificationCode)
        {
            return new UserDataAccess(installAttributes, logger).UserVerificationCodeGet(user.UserID, verificationCode);
        }

        public void UserHashCodeSet(User user, string password)
        {
            // The hash takes the user's Email as well as the password, so the same Email must be
            // supplied whenever this password is hashed again.
            var hashedPassword = CryptographyHelper.GetHashedPassword(user.Email, password);
            new UserDataAccess(installAttributes, logger).UserHashCodeSet(user.UserID, hashedPassword);
        }

        public void SendConfirmationCode(string requestName, string emailTo, string token)
        {            
            // Template text is loaded per install source and held in nomeAplicacao until the
            // placeholders are replaced below. If the lookup returned null, the first Replace
            // would throw.
            string nomeAplicacao = Application.GetEmailTemplate("ConfirmationCode.html", installAttributes.SourceId);
            string appName = string.Empty;
            string appPhone = string.Empty;
            string appEmail = string.Empty;
            string appCompany = string.Empty;
            string appLogo = string.Empty;

            // The logo is added as an attachment with ContentId applogo.png, so the template can
            // reference it inline by that id.
            List<Attachment> attachments = new List<Attachment>()
            {
                new Attachment(new MemoryStream(Convert.FromBase64String(appLogo)), "applogo.png")
                {
                    ContentType = new ContentType("image/png"),
                    ContentId = "applogo.png",
                    TransferEncoding = TransferEncoding.Base64
                }
            };

            var config = RalsaZo.Models.Common.EmailConfig.CreateFromAppSettings();
            config.To = emailTo;

            // The app name follows the install's SourceId, with a default name for any unlisted
            // source. One source also overrides the sender representative on the email config.
            switch (installAttributes.SourceId)
            {
                case ((int)InstallSources.GestaoMei):
                    appName = "Gestão Mei";
                    break;
                case ((int)InstallSources.Terra):
                    appName = "Terra";
                    break;
                case ((int)InstallSources.Copiloto):
                    appName = "Copiloto";
                    break;
                case ((int)InstallSources.GestaoSampa):
                    appName = "Gestão Sampa";
                    break;
                case ((int)InstallSources.Vivo):
                    appName = "Vivo Empresas";
                    break;
                case ((int)InstallSources.Claro):
                    appName = "Claro - Sua Gestão de Negócios";
                    config.FromRepresentative = "noreply@mailer.example";
                    break;
                default:
                    appName = "RalsaZo";
                    break;
            }

            // Replace is case-sensitive and replaces every occurrence, so the placeholders in the
            // template must match these tokens exactly.
            nomeAplicacao = nomeAplicacao.Replace("[[REQUEST_NAME]]", requestName);
            nomeAplicacao = nomeAplicacao.Replace("[[TOKEN]]", token);
            nomeAplicacao = nomeAplicacao.Replace("[[APP_NAME]]", appName);
            nomeAplicacao = nomeAplicacao.Replace("[[APP_PHONE]]", appPhone);
            nomeAplicacao = nomeAplicacao.Replace("[[APP_EMAIL]]", appEmail);
            nomeAplicacao = nomeAplicacao.Replace("[[APP_COMPANY]]", appCompany);

            // The subject carries requestName, the same value put into [[REQUEST_NAME]] in the
            // body.
            var subject = $"Código de Confirmação - {requestName}";
            Application.SendEmail(logger, config, subject, nomeAplicacao, true, attachments);
        }

        public Models.Person.User UserGetByEmail(string email)
        {
            return new UserDataAccess(installAttributes, logger).UserGetByEmail(email);
        }

        public bool VerificationCodeCheck(string email, string token)
        {
            var user = UserGetByEmail(email);
            // An unknown email yields false rather than an exception, the same result as a wrong
            // code.
            if (user == null)
            {
                return false;
            }

            return UserVerificationCodeCheck(user, token);
        }
    }
}
