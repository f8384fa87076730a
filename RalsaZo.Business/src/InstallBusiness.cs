/*
 * Resolves install IDs from a domain, token or external code, checking a Redis cache before the
 * data layer. It also drives install confirmation. SendConfirmEmail stores the main user's email
 * and mails a link plus a 12-character key taken from the install token.
 * VerifyKeyAndConfirmInstall checks a key against that same token, and ConfirmInstall marks the
 * install confirmed and clears the install summary cache. Apart from the ID lookups, which take
 * their input as arguments, each operation acts on the install whose ClientId came with the
 * constructor's InstallAttributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Mail;
using RalsaZo.DataAccess;
using RalsaZo.Models.Common;
using RalsaZo.Library;
using RalsaZo.Utils;
using RalsaZo.Models.RalsaZoMain;
using RalsaZo.Erp.Interfaces.Logging;
using Dapper;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Security;
using RalsaZo.Models.Person;

namespace RalsaZo.Business
{
  public class InstallBusiness
  {
    #region Consts
    /// <summary>
    /// The looked-up value is appended as is, so each distinct domain or token gets its own Redis
    /// key.
    /// </summary>
    private const string CACHE_INSTALLID_BY_DOMAIN = "InstallID_Domain_{0}";
    private const string CACHE_INSTALLID_BY_TOKEN = "InstallID_Token_{0}";
    #endregion

    #region Fields
    private readonly InstallAttributes installAttributes;
    private readonly ILogger logger;
    #endregion

    #region Constructors
    public InstallBusiness(InstallAttributes installAttributes, ILogger logger)
    {
      this.installAttributes = installAttributes;
      this.logger = logger;
    }
    #endregion

    public void ConfirmInstall()
    {
      RalsaZoMainDataAccess da = new RalsaZoMainDataAccess(this.installAttributes, logger);
      da.ConfirmInstall(this.installAttributes.ClientId);

      //Foi confirmada a instalação, limpar o cache do resumo da instalação:
      InstallSummaryInfoBusiness isib = new InstallSummaryInfoBusiness(this.installAttributes, this.logger);
      // Runs after the data-layer confirmation so the next summary read is rebuilt from the
      // confirmed state, not a cached earlier copy.
      isib.ClearCache();
    }

    public Install Get(int installID)
    {
      RalsaZoMainDataAccess da = new RalsaZoMainDataAccess(this.installAttributes, logger);
      return da.Get(installID);
    }

    /// <summary>
    /// Returns null when the domain has no install. Only found IDs are cached, for six hours, so
    /// unknown domains reach the database on every call. forceClearCache skips the cache read but
    /// still rewrites the entry with the fresh value.
    /// </summary>
    public int? GetInstallIDByDomain(string domain, bool forceClearCache = false)
    {
      if (string.IsNullOrEmpty(domain)) throw new ArgumentException(nameof(domain));

      string cacheKey = string.Format(CACHE_INSTALLID_BY_DOMAIN, domain);
      int? installID = null;

      if (!forceClearCache)
      {
        var cachedInstallID = RalsaZo.Utils.RedisHelper.GetCacheString(logger, cacheKey);
        if (!string.IsNullOrEmpty(cachedInstallID))
        {
          // Convert.ToInt32 throws FormatException if the cached string is not numeric.
          installID = Convert.ToInt32(cachedInstallID);
          return installID;
        }
      }

      installID = new InstallDataAccess(this.installAttributes, logger).GetInstallIDByDomain(domain);
      // The data layer reports a missing install as 0; mapping it to null keeps 0 out of the cache
      // and out of callers' results.
      if (installID == 0)
        installID = null;

      if (installID.HasValue)
        RedisHelper.SetCacheString(this.logger, cacheKey, installID.Value.ToString(), TimeSpan.FromHours(6));

      return installID;
    }

    /// <summary>
    /// Same cache-then-database flow as GetInstallIDByDomain. sourceID reaches the data layer but
    /// not the cache key, so a cached token returns the same ID whatever sourceID is given.
    /// </summary>
    public int? GetInstallIDByToken(string token, int sourceID, bool forceClearCache = false)
    {
      if (string.IsNullOrEmpty(token)) throw new ArgumentException(nameof(token));

      string cacheKey = string.Format(CACHE_INSTALLID_BY_TOKEN, token);
      int? installID = null;

      if (!forceClearCache)
      {
        var cachedInstallID = RalsaZo.Utils.RedisHelper.GetCacheString(logger, cacheKey);
        if (!string.IsNullOrEmpty(cachedInstallID))
        {
          installID = Convert.ToInt32(cachedInstallID);
          return installID;
        }
      }

      installID = new InstallDataAccess(this.installAttributes, logger).GetInstallIDByToken(token, sourceID);
      if (installID == 0)
        installID = null;

      if (installID.HasValue)
        RedisHelper.SetCacheString(this.logger, cacheKey, installID.Value.ToString(), TimeSpan.FromHours(6));

      return installID;
    }

    public int? GetInstallIDByExternalCode(string externalCode, int sourceID, bool forceClearCache = false)
    {
      if (string.IsNullOrEmpty(externalCode)) throw new ArgumentException(nameof(externalCode));

      // Built from the token key pattern, so an external code and a token with the same text read
      // and write one cache entry.
      string cacheKey = string.Format(CACHE_INSTALLID_BY_TOKEN, externalCode);
      int? installID = null;

      if (!forceClearCache)
      {
        var cachedInstallID = RalsaZo.Utils.RedisHelper.GetCacheString(logger, cacheKey);
        if (!string.IsNullOrEmpty(cachedInstallID))
        {
          installID = Convert.ToInt32(cachedInstallID);
          return installID;
        }
      }

      installID = new InstallDataAccess(this.installAttributes, logger).GetInstallIDByExternalCode(externalCode, sourceID);
      if (installID == 0)
        installID = null;

      if (installID.HasValue)
        RedisHelper.SetCacheString(this.logger, cacheKey, installID.Value.ToString(), TimeSpan.FromHours(6));

      return installID;
    }

    public void UpdateMainUserEmail(string newEmail)
    {
      var ub = new UserBusiness(this.installAttributes, this.logger);
      // User ID 1 is treated as the install's main user.
      var mainUser = ub.Get(1);
      mainUser.Email = newEmail;
      ub.Save(mainUser, false);
    }

    /// <summary>
    /// Returns true and confirms the install when key, trimmed and compared case-insensitively,
    /// equals the last 12 characters of the install token. For example, a token ending 9f3a7c1b2d4e
    /// matches the key " 9F3A7C1B2D4E". A token shorter than 12 characters makes Substring throw.
    /// </summary>
    public bool VerifyKeyAndConfirmInstall(string key)
    {
      Install i = this.Get(this.installAttributes.ClientId);
      //Obtém token do usuário
      string userToken = i.Token;

      //Compara os ultimos 12 caracteres do token.
      if (userToken.Substring(userToken.Length - 12, 12).ToUpper().Trim() == key.ToUpper().Trim())
      {
        this.ConfirmInstall();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Builds the message from the ConfirmationEmail.html template by replacing [UserName], [Link]
    /// and [UserConfirmKey]. The link carries the full token. The key is the token's last 12
    /// characters upper-cased, which is what VerifyKeyAndConfirmInstall accepts.
    /// </summary>
    public void SendConfirmEmail(string userEmail)
    {
      // The email is saved on the main user before the install is loaded, so it stays stored even
      // if the missing-install check below throws.
      this.UpdateMainUserEmail(userEmail);

      RalsaZoMainDataAccess da = new RalsaZoMainDataAccess(this.installAttributes, this.logger);

      //Obtém instalação.
      Install i = da.Get(this.installAttributes.ClientId);

      if (i == null)
      {
        throw new InvalidOperationException(string.Format("Registro da instalação id_omega={0} não encontrado na tb_install", this.installAttributes.ClientId));
      }

      //Obtém template do email que será enviado para o usuário.
      string emailBody = (Application.GetEmailTemplate("ConfirmationEmail.html", this.installAttributes.SourceId));

      //Altera Email.
      emailBody = emailBody.Replace("[UserName]", i.Name);

      //Obtém o domínio da URL de registro do usuário.
      string externalUrl = Library.Configuration.GetString("UrlRegister", null, true);

      //Cria LINK do Usuário.
      externalUrl = string.Format("{0}/confirmation?token={1}", externalUrl, i.Token);

      //Atribui ao corpo do Email.
      emailBody = emailBody.Replace("[Link]", externalUrl);

      //Aplicando Nova Alteração Para o Usuario Digitar a chave de Confirmação
      emailBody = emailBody.Replace("[UserConfirmKey]", i.Token.Substring(i.Token.Length - 12, 12).ToUpper().Trim());

      EmailConfig config = EmailConfig.CreateFromAppSettings(null);
      // Only the given address, with the install name as display name, is added as recipient; the
      // rest of the configuration comes from app settings.
      config.ToAddressList.Add(new MailAddress(userEmail, i.Name));

      List<Attachment> attachments = new List<Attachment>();

      // Example: application name App and install name Shop give "[App] Shop, seja bem vindo ao
      // RalsaZo!".
      string subject = "[" + Application.GetApplicationName(this.installAttributes.SourceId) + "] " + i.Name + ", seja bem vindo ao RalsaZo!";

      // The attachment list is empty, so the message goes out with no attachments.
      Application.SendEmail(this.logger, config, subject, emailBody, true, attachments);
    }
  }
}
