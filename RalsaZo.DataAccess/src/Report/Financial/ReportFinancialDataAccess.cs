/*
 * Runs the financial report queries for one installation: each method packs its arguments into a
 * Dapper DynamicParameters set, always with installAttributes.ClientId as installID, and passes it
 * with a query name and the logger to Database.Query, returning the rows as a typed list. The two
 * injected fields are the only shared state; the constructor sets them once and every call reads
 * them. The billet report alone also declares output parameters and reads them back after the
 * query has run, combining the rows and the totals into one result object.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Report;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Report.Financial
{
    public class ReportFinancialDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every query in this class sends as installID.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Not used here directly; it is only handed on to each Database.Query call.
        /// </summary>
        private readonly ILogger logger;

        public ReportFinancialDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ReportFinancialPersonPortfolio> ListReportFinancialPersonPortfolio(DateTime startDate, DateTime endDate)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            return Database.Query<ReportFinancialPersonPortfolio>("ReportFinancialPersonPortfolioList", param, logger);
        }

        /// <summary>
        /// No range check is made on year, projectionType, analysisType or nivel, so any int
        /// reaches the query as given; nivel is the only argument beyond those of
        /// ListReportFinancialEntryDre.
        /// </summary>
        public List<ReportFinancialDre> ListReportFinancialDre(int year, int projectionType, int analysisType, int nivel)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("year", year);
            param.Add("projectionType", projectionType);
            param.Add("analysisType", analysisType);
            param.Add("nivel", nivel);

            return Database.Query<ReportFinancialDre>("ReportFinancialDreList", param, logger);
        }

        /// <summary>
        /// Takes the same parameters as ListReportFinancialDre minus nivel but runs
        /// ReportFinancialEntryDreList, and maps into the same ReportFinancialDre row type.
        /// </summary>
        public List<ReportFinancialDre> ListReportFinancialEntryDre(int year, int projectionType, int analysisType)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("year", year);
            param.Add("projectionType", projectionType);
            param.Add("analysisType", analysisType);

            return Database.Query<ReportFinancialDre>("ReportFinancialEntryDreList", param, logger);
        }

        /// <summary>
        /// Takes no filter, so the installation ID is the only input the query receives.
        /// </summary>
        public List<ReportFinancialDreYears> ListReportFinancialDreYears()
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            return Database.Query<ReportFinancialDreYears>("ReportFinancialDreYearsList", param, logger);
        }

        public List<ReportFinancialPayable> ListReportFinancialPayable(DateTime startDate, DateTime endDate, bool paid)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);
            param.Add("paid", paid);

            return Database.Query<ReportFinancialPayable>("ReportFinancialPayableList", param, logger);
        }

        /// <summary>
        /// The nullable filters are added even when null, so the query always gets all six named
        /// parameters, with a null sent as a database null; ReportFinancialBilletlList instead
        /// leaves unset values out.
        /// </summary>
        public List<ReportFinancialProfitByCatalog> ListReportFinancialProfitByCatalog(DateTime startDate, DateTime endDate, int? categoryID, int? subcategoryID, bool? mundoGeek, bool? lorlatix)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);
            param.Add("categoryID", categoryID);
            param.Add("subcategoryID", subcategoryID);
            param.Add("mundoGeek", mundoGeek);
            param.Add("lorlatix", lorlatix);

            return Database.Query<ReportFinancialProfitByCatalog>("ReportFinancialProfitByCatalogList", param, logger);
        }

        public List<ReportFinancialReceivable> ListReportFinancialReceivable(DateTime startDate, DateTime endDate, bool received)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);
            param.Add("received", received);

            return Database.Query<ReportFinancialReceivable>("ReportFinancialReceivableList", param, logger);
        }

        public List<ReportFinancialTEFTransactions> ListReportFinancialTEFTransactions(DateTime startDate, DateTime endDate)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            return Database.Query<ReportFinancialTEFTransactions>("ReportFinancialTEFTransactionsList", param, logger);
        }

        /// <summary>
        /// Differs from ListReportFinancialTEFTransactions only in the query name; both map into
        /// ReportFinancialTEFTransactions.
        /// </summary>
        public List<ReportFinancialTEFTransactions> ListReportFinancialFranchisingTEFTransactions(DateTime startDate, DateTime endDate)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            return Database.Query<ReportFinancialTEFTransactions>("ReportFinancialFranchisingTEFTransactionsList", param, logger);
        }
        public List<ReportFinancialDreDetail> ListReportFinancialDreDetail(int month, int year, int accountNumber)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("Month", month);
            param.Add("Year", year);
            param.Add("AccountNumber", accountNumber);

            return Database.Query<ReportFinancialDreDetail>("ReportFinancialDreDetailList", param, logger);
        }

        /// <summary>
        /// Sends the same Month, Year and AccountNumber parameters as ListReportFinancialDreDetail
        /// but reads from ReportFinancialDreEntryDetailList.
        /// </summary>
        public List<ReportFinancialDreDetail> ListReportFinancialEntryDreDetail(int month, int year, int accountNumber)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("Month", month);
            param.Add("Year", year);
            param.Add("AccountNumber", accountNumber);

            return Database.Query<ReportFinancialDreDetail>("ReportFinancialDreEntryDetailList", param, logger);
        }

        public ReportFinancialBillet ReportFinancialBilletlList(DateTime startDate, DateTime endDate, bool? received, int? page = null, int? pageSize = null)
        {
            var param = new Dapper.DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            // Unset filter and paging values are not added at all, so the query sees no parameter
            // by that name rather than a null; for example page 2 with pageSize null sends page
            // alone.
            if (received != null)
                param.Add("received", received.Value);

            if (page != null)
                param.Add("page", page);

            if (pageSize != null)
                param.Add("pageSize", pageSize);

            // These output parameters start at 0 and are filled by the query; the decimal ones use
            // precision 18 and scale 2, so the totals come back with two decimal places.
            param.Add("BilletCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            param.Add("BilletAmount", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 18, 2);
            param.Add("ReceivedBilletAmount", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 18, 2);
            param.Add("PendingBilletAmount", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 18, 2);

            // Object initializer members are assigned in the order written, so Database.Query runs
            // before the param.Get calls; Dapper only holds the output values once the command has
            // executed, so reading them earlier would not see the query's results. The
            // BilletAmount output is stored as IssuedBilletAmount.
            return new ReportFinancialBillet
            {
                BilletList = Database.Query<MiniBillet>("ReportFinancialBilletlList", param, logger),

                BilletCount = param.Get<int>("BilletCount"),

                IssuedBilletAmount = param.Get<decimal>("BilletAmount"),

                ReceivedBilletAmount = param.Get<decimal>("ReceivedBilletAmount"),

                PendingBilletAmount = param.Get<decimal>("PendingBilletAmount")
            };
        }
    }
}
