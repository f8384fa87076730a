/*
 * Serves point-of-sale terminals. It looks up POS records, builds the company sync payload for one
 * terminal, returns the company logo as Base64, checks terminal dates and contingency data against
 * the install's clock, and hands bar tab ranges to BarTabBusiness. Three helpers are built once in
 * the constructor and reused, while the other methods create fresh objects on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sync;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;

namespace RalsaZo.Business.Pos
{
    public class PosBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly SyncBusiness syncBusiness;
        private readonly PosDataAccess posDataAccess;
        private readonly CompanyDataAccess companyDataAccess;

        public PosBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.syncBusiness = new SyncBusiness(installAttributes, logger);
            this.posDataAccess = new PosDataAccess(installAttributes, logger);
            this.companyDataAccess = new CompanyDataAccess(installAttributes, logger);
        }

        public List<Models.Pos.Pos> List()
        {
            return new PosDataAccess(installAttributes, logger).List();
        }

        public Models.Pos.Pos Get(int posID)
        {
            return this.posDataAccess.Get(posID);
        }

        /// <summary>
        /// Any failure, including an unknown POS ID, is logged once and rethrown as an
        /// InvalidOperationException with the original exception inside it, so callers catch a
        /// single exception type. The third argument passed to the sync call is true when the
        /// company has no CFe signature.
        /// </summary>
        public string SyncCompaniesRecords(int posID)
        {
            try
            {
                var pos = this.posDataAccess.Get(posID);

                if (pos == null)
                {
                    throw new InvalidOperationException($"PDV ID={posID} não encontrado");
                }

                var company = this.companyDataAccess.GetFull();

                return this.syncBusiness.GetSyncCompanyJson(company, DateTime.Now, string.IsNullOrEmpty(company.CfeSignature), pos);
            }
            catch (Exception ex)
            {
                var message = $"Erro na sincronização -- {ex.Message}";
                this.logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod(), null);

                throw new InvalidOperationException(message, ex);
            }
        }

        public string GetLogoBase64()
        {
            var companyBusiness = new CompanyBusiness(this.installAttributes, this.logger);

            var bytesLogo = companyBusiness.GetByteArrayLogo();

            // When the company has no stored logo, a PNG bundled relative to the executing
            // assembly is read instead. If that file is missing, File.ReadAllBytes throws.
            if (bytesLogo == null)
            {
                bytesLogo = File.ReadAllBytes(IO.GetFullPathFromRelative(Assembly.GetExecutingAssembly(), "/img/logo_client.png", true));
            }

            return Convert.ToBase64String(bytesLogo);
        }

        /// <summary>
        /// When success is false, the caller's error text is returned. Otherwise only the value 1
        /// yields the available message, and every other value yields the unavailable message.
        /// </summary>
        private string GetProviderEnabledMessage(bool success, string generalErrorMessage, int enabled)
        {
            if (!success)
            {
                return generalErrorMessage;
            }

            switch (enabled)
            {
                case 1:
                    return "Disponível";
                case 2:
                    return "Emissão desse tipo de nota não está disponível";
                case 3:
                    return "Emissão desse tipo de nota não está disponível";
                default:
                    return "Emissão desse tipo de nota não está disponível";
            }
        }

        public bool IsPosDateValid(DateTime pdvDate)
        {
            var pdvDateWithoutTime = pdvDate.Date;
            var serverDateWithoutTime = installAttributes.GetNow().Date;

            // Only the date parts are compared, so the time of day is ignored. A terminal one day
            // ahead of the server gives 1 and passes, while two days ahead gives 2 and fails. Any
            // past date passes.
            var diff = pdvDateWithoutTime - serverDateWithoutTime;

            if (diff.TotalDays > 1)
            {
                return false;
            }

            return true;
        }

        public void ValidateContigencyInfo(string contingencyDateTime, string contingencyReason)
        {
            if (contingencyDateTime == null)
            {
                throw new InvalidOperationException("Data do início da contigência não informada");
            }

            // Convert.ToDateTime throws FormatException on text it cannot parse. A start date more
            // than 30 days before the install's current time is rejected. The reason is checked
            // only after both date checks pass.
            if (Convert.ToDateTime(contingencyDateTime) < installAttributes.GetNow().AddDays(-30))
            {
                throw new InvalidOperationException($"{contingencyDateTime} não é uma data válida para o início da contigência");
            }

            if (string.IsNullOrWhiteSpace(contingencyReason))
            {
                throw new InvalidOperationException("É obrigatório informar o motivo da contigência");
            }
        }

        /// <summary>
        /// start and end are passed unchanged to BarTabBusiness, which decides what the range
        /// covers.
        /// </summary>
        public void SaveBarTabs(int start, int end)
        {
            new BarTabBusiness(installAttributes, logger).SaveRange(start, end);
        }

        public void DeleteBarTabs(int start, int end)
        {
            new BarTabBusiness(installAttributes, logger).DeleteRange(start, end);
        }

        /// <summary>
        /// Unlike the range methods, this one goes straight to PosDataAccess and skips
        /// BarTabBusiness.
        /// </summary>
        public void DeleteBarTab(int bartabID)
        {
            new PosDataAccess(installAttributes, logger).PosBartabDelete(bartabID);
        }

        public void ListBartabs()
        {

        }
    }
}
