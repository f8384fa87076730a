/*
 * Manages a company's partner bank account: signing the InviteForm XML with the install's hosted
 * certificate, creating banking users and emailing their credentials, sending the KYC report, and
 * approving, reading, closing and deleting the account. It also applies close-account webhook
 * payloads. State lives in a UserConfig read through GetConfig and written through SaveConfig or
 * the partner config store; UpdateAccountConfig and Delete also remove its cache entry.
 * SendDocuments and SetAccounUser check a flag on UserConfig first and set it after the call, so
 * repeated runs skip finished work. Steps that act for another install build a new instance from
 * the config's InstallID, so reads and writes go to that install.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Xsl;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Library.Models;
using RalsaZo.Models;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Utils;
using Microsoft.IdentityModel.Tokens;
using Document = RalsaZo.Models.Partners.FitBank.Document;

namespace RalsaZo.Business.Partners.FitBank
{
    public partial class FitBankBusiness
    {
        #region Métodos Privados

        private string Sign(string xml)
        {
            // The certificate file name and password come from the install's fiscal record and are
            // passed both in the request and to the signer's constructor.
            FiscalDataAccess fiscalDataAccess = new FiscalDataAccess(installAttributes, logger);
            RalsaZo.Models.Fiscal.Fiscal fical = fiscalDataAccess.Get();

            SignXmlRequest request = new SignXmlRequest();
            // Only the InviteForm node is signed, so the input XML must contain an element of that
            // name.
            request.nodeSign = "InviteForm";
            request.nameCert = fical.HostedCertificateFile;
            request.passwordCert = fical.HostedCertificatePassword;
            request.Xml = xml;

            var result = new Utils.InvoiceIssuer(fical.HostedCertificateFile, fical.HostedCertificatePassword, installAttributes.Token, string.Empty, logger).SignXml(request);

            // An empty signed XML counts as failure. The error messages are joined into the
            // exception text: errors "a" and "b" give " (a,b)", and with no errors the suffix is
            // left off.
            if (string.IsNullOrEmpty(result.XML))
            {
                var messageError = string.Join(",",
                    result?.errors?.Select(e => e.message)?.ToArray() ?? new List<string>().ToArray());

                if (!string.IsNullOrEmpty(messageError))
                    messageError = $" ({messageError})";
                throw new Exception($"Não possível realizar a abertura de conta agora. Tente novamente mais tarde.{messageError}"); 
            }

            return result.XML;
        }
        private void SendDocuments(UserConfig userConfig)
        {
            // Makes the method idempotent: once documents are marked as sent, later calls do
            // nothing.
            if (userConfig.DocumentsSended)
                return;

            // Tax number is reduced to digits. Without a KYC path the request still carries an
            // empty Document rather than none.
            DocumentResendRequest request = new DocumentResendRequest()
            {
                TaxNumber = userConfig.TaxNumber.GetNumericCharacters(),
                RequestIdentifier = userConfig.RequestIdentifier,
                Document = new Document()
            };

            if (!string.IsNullOrEmpty(userConfig.KYCPath))
            {
                // The stored KYC file is downloaded as bytes from the install's S3 files area and
                // sent as Base64 text.
                var fileContent = Convert.ToBase64String(AmazonHelper.DownloadByteArrayUsingS3ItemFullUrl(AmazonHelper.S3Places.Files, installAttributes.ClientId, userConfig.KYCPath));
                var doc = new Document()
                {
                    DocumentFile = fileContent,
                    DocumentFormat = 0,
                    DocumentName = "RalsaZo KYC Report",
                    DocumentType = 12
                };
                request.Document = doc;
            }
            var response = apiClient.SendDocuments(request);

            // A null response and an unsuccessful one are handled the same way. Throwing here
            // leaves DocumentsSended false, so the next call retries.
            if (response == null || !response.Success)
                throw new Exception(GetApiErrorMessage("Erro ao atualizar documentos da conta", response));

            userConfig.DocumentsSended = true;
            // Saves through an instance built for the config's own install, so the write goes to
            // that install rather than to this instance's.
            FitBankBusiness fitBank = new FitBankBusiness(
                InstallAttributes.CreateFake(userConfig.InstallID), logger);
            fitBank.SaveConfig(userConfig, "WebhookUpdateAccount");
        }
        private UserConfig SetAccountInfo(UserConfig userConfig)
        {
            FitBankBusiness bank = new FitBankBusiness(
                InstallAttributes.CreateFake(userConfig.InstallID), logger);

            // Queried before the early return below, so the remote lookup happens even when
            // account details are already stored.
            var accountInfoExist = bank.HasAccount(userConfig);
      
            // Stored SPB account details mean the account is already set up; the config is
            // returned unchanged and nothing is saved.
            if (userConfig?.AccountInfo?.SpbAccount != null)
                    return userConfig;

            // When the remote lookup finds no account, ApproveAccount marks the config active and
            // hashed. It throws if TaxNumber or AccountKey is empty.
            if (!accountInfoExist)
                bank.ApproveAccount(userConfig);

            // May store null when the partner returns no data or no account matches the config's
            // AccountKey.
            userConfig.AccountInfo = bank.GetAccountInfo(userConfig);
            bank.SaveConfig(userConfig, "WebhookUpdateAccount");

            return userConfig;
        }
        private UserConfig SetAccounUser(UserConfig userConfig)
        {
            // Skip when a banking user already exists for this config.
            if (userConfig.UserCreated)
                return userConfig;

            // The user is the invite's responsible person, linked to the company's digit-only tax
            // number. A missing birth date is sent as 01/01/2001.
            UserCreateRequest userCreateRequest = new UserCreateRequest()
            {
                TaxNumber = userConfig.InviteForm.Responsible.TaxNumber.GetNumericCharacters(),
                Mail = userConfig.InviteForm.Responsible.Mail,
                Name = userConfig.InviteForm.Responsible.Name,
                Cellphone = userConfig.InviteForm.Responsible.Phone,
                BirthDate = string.IsNullOrEmpty(userConfig.InviteForm.Responsible.BirthDate) ? "01/01/2001" : userConfig.InviteForm.Responsible.BirthDate ,
                UserParameterType = 0,
                ProfileType = 0,
                AccountsTaxNumber = new List<string>() { userConfig.InviteForm.TaxNumber.GetNumericCharacters() }
            };
            var userResponse = apiClient.UserCreate(userCreateRequest);

            // Success is judged only by a non-empty Login. The config is saved either way, so a
            // failed attempt keeps UserCreated false and is retried next time.
            userConfig.UserCreated = !string.IsNullOrEmpty(userResponse?.Login);
            FitBankBusiness fitBank = new FitBankBusiness(
                InstallAttributes.CreateFake(userConfig.InstallID), logger);
            fitBank.SaveConfig(userConfig, "WebhookUpdateAccount");

            return userConfig;
        }
        #endregion

        #region
        /// <summary>
        /// The user's own tax number is taken from cpf and the linked account from taxNumber, both
        /// reduced to digits.
        /// </summary>
        public UserCreateResponse CreateNewUser(string taxNumber, string cpf, string name, string mail, string phone,
            string birthDate)
        {
            UserCreateRequest userCreateRequest = new UserCreateRequest()
            {
                TaxNumber = cpf.GetNumericCharacters(),
                Mail = mail,
                Name = name,
                Cellphone = phone,
                BirthDate = string.IsNullOrEmpty(birthDate) ? "01/01/2001" : Convert.ToDateTime(birthDate).ToString("dd/MM/yyyy"),
                UserParameterType = 0,
                ProfileType = 0,
                AccountsTaxNumber = new List<string>() { taxNumber.GetNumericCharacters() }
            };
            var newPasswordResponse = apiClient.UserCreate(userCreateRequest);
            // On success the credentials are emailed only when a Login came back; with no Login
            // the response message is replaced with an "updated" text instead.
            if (newPasswordResponse.Success)
            {
                UserCreateResponse copy = new UserCreateResponse();
                copy.Login = newPasswordResponse.Login;
                copy.Senha = newPasswordResponse.Senha;

                if (!string.IsNullOrEmpty(copy?.Login))
                {
                    SendEmailNewUserBanking(userCreateRequest, copy);
                }
                else
                {
                    newPasswordResponse.Message = "Atualizado com sucesso.";
                }

            }

            return newPasswordResponse;
        }

        public void SendEmailNewUserBanking(UserCreateRequest newUserRequest, UserCreateResponse newUserResponse)
        {
            try
            {
                // Fills each bracketed placeholder of the HTML template with request data and the
                // returned login and password. The tax number is formatted as a CPF.
                var templateHtml = Application.GetEmailTemplate(@"UpStore\UpStoreBankingNewUserAccount.html", installAttributes.SourceId);
                templateHtml = templateHtml.Replace("[Name]", newUserRequest.Name);
                templateHtml = templateHtml.Replace("[AccountsTaxNumber]", newUserRequest.TaxNumber.FormatCpf());
                templateHtml = templateHtml.Replace("[Mail]", newUserRequest.Mail);
                templateHtml = templateHtml.Replace("[CellPhone]", newUserRequest.Cellphone);
                templateHtml = templateHtml.Replace("[Login]", newUserResponse.Login);
                templateHtml = templateHtml.Replace("[Password]", newUserResponse.Senha);

                EmailConfig emailConfig = EmailConfig.CreateFromAppSettings();
                emailConfig.FromAddress = new MailAddress(Application.GetEmailRedirectClient(installAttributes.Domain, installAttributes.SourceId));

                // In the Development environment the mail goes to a fixed developer mailbox
                // instead of the new user.
                if (Application.GetEnvironment(null) == ApplicationEnvironmentEnum.Development)
                {
                    emailConfig.ToAddressList.Add(new MailAddress("developer@company.example"));
                }
                else
                {
                    emailConfig.ToAddressList.Add(new MailAddress(newUserRequest.Mail));
                }

                List<Attachment> attachment = new List<Attachment>();
                var subject = $"[{Application.GetApplicationName(installAttributes.SourceId)}] Novo usuário RalsaZo Banking ";
                Application.SendEmail(logger, emailConfig, subject, templateHtml, true, attachment);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a mail error never fails user creation in
                // CreateNewUser.
                logger.WriteError(ex, "Erro no método SendEmailNewUserBanking()", null, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Renders an InviteForm XML document as an HTML table of name and value rows. Address
        /// fields appear under their own names, Responsible fields get a "Responsible " prefix, and
        /// RequiredDocuments is left out. Other leaf children of InviteForm become one row each.
        /// Any other element with children falls to XSLT's built-in rule, which walks its children,
        /// so its leaves still appear as rows.
        /// </summary>
        private string TransformXMLToHTML(string inputXml)
        {
            string xsltString = @"<?xml version=""1.0""?>
                <xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">
                    <xsl:output method=""html"" doctype-public=""XHTML 1.0 Strict"" encoding=""UTF-8""/>

                    <xsl:template match=""/"">
                        <html>
                            <head>
                                <title>RalsaZo KYC Report</title>
                            </head>
                            <body>
                                <table border=""1"" style=""width:100%;"">
                                    <tr>
                                        <th colspan=""2""><b>RalsaZo KYC Report</b></th>
                                    </tr>
                                    <!-- Process each child of the root node -->
                                    <xsl:apply-templates select=""/InviteForm/*""/>
                                </table>
                            </body>
                        </html>
                    </xsl:template>

                    <xsl:template match=""Address"">
                        <!-- Process nodes like Address and Responsible, which contain multiple child elements -->
                        <xsl:for-each select=""./*"">
                            <tr>
                                <td><xsl:value-of select=""name()""/></td>
                                <td><xsl:value-of select=""."" /></td>
                            </tr>
                        </xsl:for-each>
                    </xsl:template>
	
	                <xsl:template match=""Responsible"">
                        <!-- Process nodes like Address and Responsible, which contain multiple child elements -->
                        <xsl:for-each select=""./*"">
                            <tr>
                                <td>Responsible <xsl:value-of select=""name()""/></td>
                                <td><xsl:value-of select=""."" /></td>
                            </tr>
                        </xsl:for-each>
                    </xsl:template>

                    <xsl:template match=""RequiredDocuments"">
                    </xsl:template>

                    <!-- Match any other element (useful for elements like TaxNumber which are simple key-value pairs) -->
                    <xsl:template match=""*[not(*)]"">
                        <tr>
                            <td><xsl:value-of select=""name()""/></td>
                            <td style=""overflow-wrap: anywhere;""><xsl:value-of select=""text()""/></td>
                        </tr>
                    </xsl:template>

                </xsl:stylesheet>";

            XslCompiledTransform transform = new XslCompiledTransform();

            using (XmlReader reader = XmlReader.Create(new StringReader(xsltString)))
            {
                transform.Load(reader);
            }

            StringWriter writer = new StringWriter();
            // Input that isn't well-formed XML makes XmlReader throw here. Nothing catches it in
            // this method.
            using (XmlReader inputReader = XmlReader.Create(new StringReader(inputXml)))
            {
                transform.Transform(inputReader, null, writer);
            }

            return writer.ToString();
        }



        public void ApproveAccount(UserConfig userConfig)
        {
            // With no config passed, the stored one is used; a missing config, tax number or
            // account key stops approval before anything is saved.
            userConfig = userConfig ?? GetConfig();
            if (userConfig == null)
                throw new Exception("Conta não encontrada!");

            if (string.IsNullOrEmpty(userConfig.TaxNumber))
                throw new Exception("Cnpj Inválido!");

            if (string.IsNullOrEmpty(userConfig.AccountKey))
                throw new Exception("Conta Inválida");

            userConfig.Active = true;
            // The hash is computed after the checks above, so both of its key fields are
            // non-empty.
            userConfig.Hash = ComputeHash(userConfig);

            SaveConfig(userConfig, "ApproveAccount");
        }
        private string ComputeHash(UserConfig userConfig)
        {
            // SHA-256 of AccountKey, ClientId and TaxNumber joined by "|". AccountKey "K1",
            // ClientId 7 and TaxNumber "123" hash the text "K1|7|123".
            return CryptographyHelper.ComputeSha256Hash($"{userConfig.AccountKey}|{installAttributes.ClientId.ToString()}|{userConfig.TaxNumber}");
        }
        public AccountInfo GetAccountInfo(UserConfig userConfig)
        {
            // The tax number is sent as stored, without stripping non-digits.
            userConfig = userConfig ?? GetConfig();

            AccountGetRequest request = new AccountGetRequest()
            {
                TaxNumber = userConfig.TaxNumber
            };
            AccountGetResponse response = apiClient.AccountGet(request);

            if (response == null || response.AccountData == null)
                return null ;

            // Among the accounts returned for the tax number, picks the one whose AccountKey
            // matches the config. Returns null when none match or the list is null.
            return response.AccountData.Accounts?.FirstOrDefault(x => x.AccountKey == userConfig.AccountKey);
        }

        public bool ExistAccountInfo(UserConfig userConfig)
        {
            AccountGetRequest request = new AccountGetRequest()
            {
                TaxNumber = userConfig.TaxNumber
            };
            AccountGetResponse response = apiClient.AccountGet(request);

            if (response == null || response.AccountData == null)
                return false ;

            // True only when the response and its AccountData are present and the API reports
            // success. Individual accounts aren't inspected.
            return response.Success;
        }

        #endregion


        #region Webhook

        private void UpdateAccountConfig(UserConfig userConfig)
        {
            FitBankBusiness fitBankBusiness = new FitBankBusiness( InstallAttributes.CreateFake(userConfig.InstallID), logger);
            // The cache entry is removed before the new JSON is saved. The final GetConfig then
            // runs against the saved config, and its result is discarded.
            var cacheKey = fitBankBusiness.GetCacheKey("config");
            RedisHelper.DeleteCache(logger, cacheKey);   
            PartnersBusiness partnersBusiness = new PartnersBusiness(InstallAttributes.CreateFake(userConfig.InstallID), logger);
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.FitBank, JsonHelper.Serialize(userConfig, false), null, true);
            fitBankBusiness.GetConfig();
        }

        private void WebhookUpdateCloseAccount(string payload)
        {
            WebhookUpdateCloseAccount request = JsonHelper.Deserialize<WebhookUpdateCloseAccount>(payload);
            // Finds the config by searching for an exact JSON fragment. AccountKey "ABC" is
            // searched as "AccountKey":"ABC", so a match depends on the stored JSON having no
            // spaces around the colon.
            CompanyPartnerConfig config = partnersBusiness.CompanyPartnerConfigGetByConfigKey(PartnersEnum.FitBank,
                $"\"AccountKey\":\"{request.AccountKey}\"");
            if (config == null)
                throw new Exception("Configuração não encontrada");

            if (config.ConfigJson == null)
                throw new Exception("Configuração invalida");

            UserConfig userConfig = JsonHelper.Deserialize<UserConfig>(config.ConfigJson);
            FitBankBusiness fitBankBusiness = new FitBankBusiness(InstallAttributes.CreateFake(userConfig.InstallID), logger);
            // The webhook's message and status always overwrite what is stored, and AccountInfo is
            // created if it is absent.
            if (userConfig.AccountInfo == null)
                userConfig.AccountInfo = new AccountInfo()
                {
                    Message = request.Message,
                    MessageClassification = request.CloseAccountInformationStatus,
                };
            else
            {
                userConfig.AccountInfo.MessageClassification = request.CloseAccountInformationStatus;
                userConfig.AccountInfo.Message = request.Message;
            }

            // Only the Closed status deactivates the account and its financial, Pix and billet
            // sub-configs; other statuses only record the message.
            if (request.CloseAccountInformationStatus == (int)CloseAccountInformationStatus.Closed)
            {
                userConfig.Active = false;
                if (userConfig.FinancialAccount != null)
                    userConfig.FinancialAccount.Active = false;
                if (userConfig.PixConfig != null)
                    userConfig.PixConfig.Active = false;
                if (userConfig.BilletConfig != null)
                    userConfig.BilletConfig.Active = false;
            }
            fitBankBusiness.UpdateAccountConfig(userConfig);
        }

        #endregion


        public void CloseAccount()
        {
            UserConfig userConfig = GetConfig();

            // Closure is requested with the Other justification. The API result isn't checked, and
            // the stored config isn't changed here.
            CloseAccountRequest request = new CloseAccountRequest()
            {
                TaxNumber = userConfig.TaxNumber,
                Justification = (int) DeleteCloseAccountJustification.Other

            };
            apiClient.CloseAccount(request);
        }

        public void Delete()
        {
            UserConfig userConfig = GetConfig();
            // Deletion is refused while the stored SPB account has a bank account number; a config
            // without SPB data or with an empty number is deleted.
            if (userConfig.AccountInfo?.SpbAccount != null)
            {
                if (!string.IsNullOrEmpty(userConfig.AccountInfo?.SpbAccount?.BankAccount))
                    throw new Exception("FitBank Error ao excluir config para reenvio de documento essa conta esta ativa.");
            }
            // The full config is logged before removal.
            logger.WriteEvent($"{bankingName} Delete config para reenvio dados {JsonHelper.Serialize(userConfig)}", " ");
            new PartnersBusiness(this.installAttributes, logger).CompanyPartnerConfigDelete(PartnersEnum.FitBank);

            // Clears the cached config so it isn't served after the stored one is deleted.
            var cacheKey = GetCacheKey("config");
            RedisHelper.DeleteCache(logger, cacheKey);
        }
    }

}
