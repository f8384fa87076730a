/*
 * Runs person and client report queries for one installation, each scoped by
 * installAttributes.ClientId and returning typed rows from Database.Query. The consigned-sale
 * report instead builds its rows in two steps: it fetches client IDs first and then loads each
 * client through ClientDataAccess, using the same installation and logger.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Report.Person
{
    public class ReportPersonDataAccess
    {
        private InstallAttributes installAttributes;
        private ILogger logger;

        public ReportPersonDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportPersonBirthday> ListReportPersonBirthday(int month)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("month", month);

            return Database.Query<ReportPersonBirthday>("ReportPersonBirthdayList", param, logger);
        }

        /// <summary>
        /// Has no month filter, and reuses the ReportPersonBirthday row type for the
        /// ReportPersonList query.
        /// </summary>
        public List<ReportPersonBirthday> ListReportPerson()
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            return Database.Query<ReportPersonBirthday>("ReportPersonList", param, logger);
        }

        public List<ReportPersonNewsletter> ListReportPersonNewsletter()
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            return Database.Query<ReportPersonNewsletter>("ReportPersonNewsletterList", param, logger);
        }

        public List<ReportPersonNewsletter> ListByEcommerce()
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            return Database.Query<ReportPersonNewsletter>("ClientListEcommerce", param, logger);
        }

        public List<ReportPersonSaleConsigned> ListReportPersonSaleConsigned(DateTime startDate, DateTime endDate)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("InstallId", installAttributes.ClientId);
            param.Add("StartDate", startDate);
            param.Add("EndDate", endDate);

            // Built with the same install attributes and logger, so each Get below runs against
            // the same installation.
            var personSaleConsignedDAO = new ClientDataAccess(installAttributes, logger);

            var list = new List<ReportPersonSaleConsigned>();

            var clientIdList = Database.Query<int>("PersonSaleConsignedIdList", param, logger);

            // Makes one Get call per ID, in the order the IDs come back; no IDs give an empty
            // list, and a repeated ID gives a repeated entry.
            foreach (var clientId in clientIdList)
            {
                list.Add(new ReportPersonSaleConsigned { Client = personSaleConsignedDAO.Get(clientId) });
            }

            return list;
        }
    }
}
