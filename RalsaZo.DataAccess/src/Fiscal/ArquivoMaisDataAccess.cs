/*
 * Reads and changes the current install's accountant mail settings through stored procedures
 * called via the shared Database helper. Every method except GetInvoiceAccountantSendMailConfig
 * passes the install's ClientId as installID, so each read or change is scoped to one install.
 * That method filters by a date range instead. The constructor only stores the install attributes
 * and logger that each call reads, and no other state is kept, so the methods can be called in any
 * order.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalsaZo.DataAccess.Fiscal
{
    public class ArquivoMaisDataAccess
    {
        private readonly ILogger logger;
        private readonly InstallAttributes installAttributes;

        public ArquivoMaisDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public bool GetAccountantMailIsActive()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);

            return Database.QueryFirstOrDefault<bool>("AccountantMailIsActiveGet", dynamicParameters, logger);
        }

        public List<string> ListAccountantMail()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);

            return Database.Query<string>("AccountantMailList", dynamicParameters, logger);
        }

        /// <summary>
        /// Shares the ActiveOrDisableAccountantMail procedure with DisableAccountantMail. The two
        /// differ only in the Active flag, and both fix the attribute type to AccountantMail.
        /// </summary>
        public void ActiveAccountantMail()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("Active", true);
            dynamicParameters.Add("AttributeType", (int)AttributeTypeEnum.AccountantMail);

            Database.Execute("ActiveOrDisableAccountantMail", dynamicParameters, logger);
        }

        public void DisableAccountantMail()
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("Active", false);
            dynamicParameters.Add("AttributeType", (int)AttributeTypeEnum.AccountantMail);

            Database.Execute("ActiveOrDisableAccountantMail", dynamicParameters, logger);
        }

        /// <summary>
        /// Unlike the toggle methods, the attribute type comes from the caller instead of being
        /// fixed to AccountantMail. The first value the procedure returns is handed back as a
        /// string.
        /// </summary>
        public string SaveAccountantMail(string mail, int attributeType)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("Mail", mail);
            dynamicParameters.Add("AttributeType", attributeType);

            return Database.QueryFirstOrDefault<string>("AccountantInsertUpdate", dynamicParameters, logger);
        }

        public Task<List<InvoiceAccountantSendMailConfig>> GetInvoiceAccountantSendMailConfig(DateTime startDate, DateTime endDate, bool sendAll = true)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("startDate", startDate);
            dynamicParameters.Add("endDate", endDate);
            // sendAll is sent only when it is false. With the default of true, the procedure
            // receives just the two dates.
            if (!sendAll)
            {
                dynamicParameters.Add("sendAll", sendAll);
            }
            // The query runs synchronously before Task.FromResult wraps it. The returned task is
            // therefore already completed, and awaiting it adds no concurrency.
            return Task.FromResult(Database.Query<InvoiceAccountantSendMailConfig>("InvoiceAccountantSendMailConfigGet", dynamicParameters, logger));
        }
    }
}
