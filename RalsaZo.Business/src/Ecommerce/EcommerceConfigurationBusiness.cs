/*
 * Reads and writes the store-wide e-commerce configuration and handles related tasks: building
 * store and product URLs, recording agreement acceptance, listing highlighted items and URLs, and
 * confirming a PagSeguro app authorization. Get fills a missing email or phone from the company
 * configuration and saves the result, so a read can write to the database. GetEcommerceUrl builds
 * on Get, and ValidatePagSeguroAuthorization queries the PagSeguro notifications service and, when
 * every permission is approved, stores the returned code through UpdatePagSeguroAuthorization.
 * Each call opens its own data-access object from the install attributes and logger.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using LibraryExtensions = RalsaZo.Library.Extensions;
using Library = RalsaZo.Library;
using DataAccess = RalsaZo.DataAccess;
using Models = RalsaZo.Models;
using Erp = RalsaZo.Erp;
using Utils = RalsaZo.Utils;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Ecommerce;
using System.Collections.Generic;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Ecommerce;
using System.Linq;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.EmailSubscriber;
using RalsaZo.Models.Partners.PagSeguro;


namespace RalsaZo.Business.Ecommerce
{
    public class EcommerceConfigurationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public EcommerceConfiguration Get()
        {
            var config = new EcommerceConfigurationDataAccess(installAttributes, logger).Get();

            if(config != null)
            { 
                // The company configuration is read only when a contact field is empty; a field
                // that already has a value is kept, and the merged values are saved on every such
                // read until both fields hold a value.
                if (string.IsNullOrEmpty(config.Email) || string.IsNullOrEmpty(config.PhoneNumber))
                {
                    var companyConfiguration = new CompanyConfigurationDataAccess(installAttributes, logger).Get();

                    if (companyConfiguration != null)
                    {
                        if (string.IsNullOrEmpty(config.Email)) config.Email = companyConfiguration.Email;

                        if (string.IsNullOrEmpty(config.PhoneNumber)) config.PhoneNumber = companyConfiguration.Phone;

                        Save(config);
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Returns the stored configuration as is, with no company fallback and no save.
        /// </summary>
        public EcommerceConfiguration GetTemplate()
        {
            var config = new EcommerceConfigurationDataAccess(installAttributes, logger).Get();

            return config;
        }

        public EcommerceConfiguration Save(EcommerceConfiguration ecommerceConfiguration)
        {
            var dataAccess = new EcommerceConfigurationDataAccess(installAttributes, logger);

            // An InstallID above zero means a stored row exists; otherwise the install's client ID
            // is assigned before the insert. In both cases the returned object replaces the
            // argument, so the banner and carrier steps below use what the data layer returned.
            if (ecommerceConfiguration.InstallID > 0)
            {
                ecommerceConfiguration = dataAccess.Update(ecommerceConfiguration);
            }
            else
            {
                ecommerceConfiguration.InstallID = installAttributes.ClientId;

                ecommerceConfiguration = dataAccess.Insert(ecommerceConfiguration);
            }

            // A banner ID of 0 inserts a new banner and writes the generated ID back, so the next
            // Save updates it instead of inserting again.
            if (ecommerceConfiguration.ecommerceMainBanner.MainBannerID == 0)
            {
                ecommerceConfiguration.ecommerceMainBanner.MainBannerID = dataAccess.InsertMainBanner(ecommerceConfiguration.ecommerceMainBanner);
            }
            else
            {
                dataAccess.UpdateMainBanner(ecommerceConfiguration.ecommerceMainBanner);
            }
            // Carrier configurations are passed to the insert call on every save, whether the
            // configuration itself was inserted or updated.
            dataAccess.CarrierConfigurationInsert(ecommerceConfiguration.CarrierConfigurations);

            return ecommerceConfiguration;
        }

        public bool CheckCustomDomainAvailability(string customDomain)
        {
            return new EcommerceConfigurationDataAccess(installAttributes, logger).CheckCustomDomainAvailability(customDomain);
        }

        public List<EcommerceHighlightedItem> ListHighlightedItems()
        {
            return new EcommerceConfigurationDataAccess(installAttributes, logger).ListHighlightedItems();
        }

        public bool SaveHighlightedItems(List<EcommerceHighlightedItem> highlightedItems)
        {
            return new EcommerceConfigurationDataAccess(installAttributes, logger).SaveHighlightedItems(highlightedItems);
        }

        public List<EcommerceUrl> ListEcommerceUrls()
        {
            return new EcommerceConfigurationDataAccess(installAttributes, logger).ListEcommerceUrls();
        }

        public string GetEcommerceUrl(bool forceProduction = false)
        {
            var config = Get();

            var environment = Utils.Application.GetEnvironment();
            
            // The custom domain is chosen from the real environment before forceProduction is
            // applied, so with an active custom domain on a test server and forceProduction true
            // the result is still the platform production URL. Only the platform URL gets a
            // trailing slash; the custom domain is returned as stored.
            if (config.ActivateCustomDomain && environment == ApplicationEnvironmentEnum.Production)
            {
                return config.CustomDomain;
            }

            if (forceProduction)
            {
                environment = ApplicationEnvironmentEnum.Production;
            }

            return $"{Utils.Application.GetEcommerceUrl(installAttributes.Domain, environment, installAttributes.SourceId)}/";
        }

        public string GetProductUrl(string name, int itemID)
        {
            // Lower-cases the name, strips diacritics, HTML tags and special characters, turns
            // spaces into hyphens and removes any spaces left; the item ID is appended so names
            // giving the same slug still yield distinct paths, e.g. item 7 becomes produto/
            // followed by the slug, a hyphen and 7.
            var url = LibraryExtensions.StringExtensions.RemoveSpaces(Library.Text.RemoveDiacritics(name.ToLowerInvariant()).RemoveHtmlTags().RemoveSpecialCharacters().Replace(" ", "-"));

            return $"produto/{url}-{itemID}";
        }

        public void AcceptAgreement(EcommerceAgreementTypes ecommerceAgrementType)
        {
            // ID 0 lets the data layer create a new agreement row; the enum's integer value is
            // stored as the type.
            EcommerceAgreement ecommerceAgreement = new EcommerceAgreement { InstallID = installAttributes.ClientId, EcommerceAgreementID = 0, EcommerceAgreementTypeID = (int)ecommerceAgrementType };

            new EcommerceConfigurationDataAccess(installAttributes, logger).InsertEcommerceAgreement(ecommerceAgreement);
        }

        public object GetConfiguration()
        {
            // Callers get an anonymous object and must check Success: on failure the error is
            // logged and no Object member exists.
            try
            {
                DataTable dtResult = new EcommerceDataAccess(installAttributes, logger).GetConfiguration();
                return new { Object = dtResult, Success = true };
            }
            catch (Exception ex)
            {
                logger.WriteError(ex, "Erro no método EcommerceBusiness.GetConfiguration() -- " + ex.Message);
                return new { Success = false };
            }
        }

        public string ValidatePagSeguroAuthorization(string notificationCode, string publicKey = null)
        {
            try
            {
                // Both values come from application configuration; the key goes into the request
                // URL but is replaced by asterisks in the logged copy.
                string pagSeguroAppid = Library.Configuration.GetString("PAGSEGURO_APPID", true);
                string pagSeguroAppkey = Library.Configuration.GetString("PAGSEGURO_APPKEY", true);

                logger.WriteMessage("PagSeguroAuthorization URL", string.Format(Library.Configuration.GetString("PAGSEGURO_SERVICE_URL", true) + @"/notifications/{0}?appId={1}&appKey={2}", notificationCode, pagSeguroAppid, "***"), MethodBase.GetCurrentMethod());

                // A synchronous GET to the notifications endpoint for the given code; a network or
                // HTTP error status surfaces as an exception and reaches the catch below.
                using (Stream stream = WebRequest.Create(string.Format(Library.Configuration.GetString("PAGSEGURO_SERVICE_URL", true) + @"/notifications/{0}?appId={1}&appKey={2}", notificationCode, pagSeguroAppid, pagSeguroAppkey)).GetResponse().GetResponseStream())
                {
                    if (stream == null) throw new InvalidOperationException("Response stream do retorno PagSeguro está nulo");

                    using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(1252)))
                    {
                        PagSeguroAuthorization auth = PagSeguroAuthorization.Create(reader.BaseStream);

                        // All returns true for an empty permission list, so a response with no
                        // permissions counts as approved.
                        var permissionsOk = auth.Permissions.All(x => x.Status.ToUpper() == "APPROVED");

                        // Any reported error aborts before the authorization is stored; every code
                        // and message is joined into one exception message.
                        if (auth.Errors.Count > 0)
                        {
                            StringBuilder erroMessage = new StringBuilder();

                            foreach (PagSeguroErrorAuthorization error in auth.Errors)
                            {
                                erroMessage.AppendFormat("Código: {0} Erro: {1}", error.Code, error.Message);
                            }

                            throw new Exception("Erro na autenficação do PagSeguro " + erroMessage);
                        }

                        if (permissionsOk)
                        {
                            logger.WriteMessage(string.Format("PagSeguro autorizado Token: {0} Chave Pública: {1}", "***", publicKey), null);
                            
                            this.UpdatePagSeguroAuthorization(1, auth.Code, publicKey);
                        }

                        // The code is returned even when some permission is not approved; only
                        // storing the authorization depends on approval.
                        return auth.Code;
                    }
                }

            }
            catch (Exception ex)
            {
                // Every failure, including the error case above, is logged and rethrown as a new
                // exception whose message carries the method prefix.
                string erro = "Erro no método EcommerceBusiness.ValidatePagSeguroAuthorization -- " + ex.Message;
                logger.WriteError(ex, erro);
                throw new Exception(erro);
            }
        }

        /// <summary>
        /// Failures here are logged and swallowed, so the caller still returns the authorization
        /// code even if storing it fails.
        /// </summary>
        private void UpdatePagSeguroAuthorization(int ok, string code = null, string publicKey = null)
        {
            try
            {
                new EcommerceDataAccess(installAttributes, logger).UpdatePagSeguroAuthorization(ok, code, publicKey);
            }
            catch (Exception ex)
            {
                string erro = "Erro no EcommerceBusiness.método UpdatePagSeguroAuthorization -- " + ex.Message;
                logger.WriteError(ex, erro);
            }
        }
    }
}
