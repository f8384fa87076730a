/*
 * Serves dashboard, home-card and chart data for one client by putting a Redis cache in front of
 * DashboardDataAccess. Most getters follow the same cache-aside path. They build a key from a
 * fixed prefix and installAttributes.ClientId and return the cached object unless forceClearCache
 * is set. On a miss or a forced refresh they query a new DashboardDataAccess and write the result
 * back with a time-to-live. LoadBaseDataChart and LoadBaseDataCardsHome assemble composite objects
 * from the other methods, and the cards need a Chart already built, so the chart is loaded first.
 * The sale-target methods total the report rows they are given and work out a percentage from
 * them.
 */
using Dapper;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Financial;
using RalsaZo.DataAccess.General;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General.Dashboard;
using RalsaZo.Models.Report;
using RalsaZo.Models.Stock;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.General
{
    using Financial = RalsaZo.Models.General.Dashboard.Financial;
    using Sales = RalsaZo.Models.General.Dashboard.Sales;
    using Stock = RalsaZo.Models.General.Dashboard.Stock;

    /// <summary>
    /// Holds no state besides its constructor arguments, and every call opens a fresh
    /// DashboardDataAccess, so instances are cheap to create per request.
    /// </summary>
    public class DashboardBusiness
    {
        /// <summary>
        /// ClientId from these attributes scopes every cache key in the class, and the same
        /// attributes are passed to each data-access and business object created here.
        /// </summary>
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DashboardBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// With forceClearCache true the read is skipped but the fresh result still overwrites the
        /// cached entry, so a forced call also refreshes later unforced callers.
        /// </summary>
        public Dashboard Get(bool forceClearCache = false)
        {
            // For ClientId 42 the key is "Dashboard_42"; each getter uses its own prefix so the
            // different dashboard objects never share an entry.
            var cacheKey = string.Format("Dashboard_{0}", installAttributes.ClientId);

            Dashboard dashboard = null;
            if (!forceClearCache)
            {
                dashboard = RedisHelper.GetCache<Dashboard>(logger, cacheKey);
                if (dashboard != null)
                {
                    return dashboard;
                }
            }

            dashboard = new DashboardDataAccess(installAttributes, logger).GetDashBoard();
            // With a 180-second lifetime, changes in the database can go unseen for up to three
            // minutes unless a caller forces a refresh.
            RedisHelper.SetCache<Dashboard>(logger, cacheKey, dashboard, TimeSpan.FromSeconds(180));

            return dashboard;
        }

        /// <summary>
        /// Not cached: every date is read straight from the data layer.
        /// </summary>
        public Dashboard GetFinancialByDay(DateTime date)
        {
            return new DashboardDataAccess(installAttributes, logger).GetFinancialByDay(date);
        }

        /// <summary>
        /// Same cache-aside steps and 180-second lifetime as Get, under the "DashBoardHome_"
        /// prefix.
        /// </summary>
        public Home GetHome(bool forceClearCache = false)
        {
            var cacheKey = string.Format("DashBoardHome_{0}", installAttributes.ClientId);

            Home dashboardHome = null;
            if (!forceClearCache)
            {
                dashboardHome = RedisHelper.GetCache<Home>(logger, cacheKey);
                if (dashboardHome != null)
                {
                    return dashboardHome;
                }
            }

            dashboardHome = new DashboardDataAccess(installAttributes, logger).GetHome();
            RedisHelper.SetCache<Home>(logger, cacheKey, dashboardHome, TimeSpan.FromSeconds(180));

            return dashboardHome;
        }

        public Financial GetFinancial(bool forceClearCache = false)
        {
            var cacheKey = string.Format("DashBoardFinancial_{0}", installAttributes.ClientId);

            Financial dashboardFinancial = null;
            if (!forceClearCache)
            {
                dashboardFinancial = RedisHelper.GetCache<Financial>(logger, cacheKey);
                if (dashboardFinancial != null)
                {
                    return dashboardFinancial;
                }
            }

            dashboardFinancial = new DashboardDataAccess(installAttributes, logger).GetFinancial();
            RedisHelper.SetCache<Financial>(logger, cacheKey, dashboardFinancial, TimeSpan.FromSeconds(180));

            return dashboardFinancial;
        }

        public Sales GetSales(bool forceClearCache = false)
        {
            var cacheKey = string.Format("DashBoardSales_{0}", installAttributes.ClientId);

            Sales dashboardSales = null;
            if (!forceClearCache)
            {
                dashboardSales = RedisHelper.GetCache<Sales>(logger, cacheKey);
                if (dashboardSales != null)
                {
                    return dashboardSales;
                }
            }

            dashboardSales = new DashboardDataAccess(installAttributes, logger).GetSales();
            RedisHelper.SetCache<Sales>(logger, cacheKey, dashboardSales, TimeSpan.FromSeconds(180));

            return dashboardSales;
        }

        public Stock GetStock(bool forceClearCache = false)
        {
            var cacheKey = string.Format("DashBoardStock_{0}", installAttributes.ClientId);

            Stock dashboardStock = null;
            if (!forceClearCache)
            {
                dashboardStock = RedisHelper.GetCache<Stock>(logger, cacheKey);
                if (dashboardStock != null)
                {
                    return dashboardStock;
                }
            }

            dashboardStock = new DashboardDataAccess(installAttributes, logger).GetStock();
            RedisHelper.SetCache<Stock>(logger, cacheKey, dashboardStock, TimeSpan.FromSeconds(180));

            return dashboardStock;
        }

        /// <summary>
        /// Same pattern as the other getters, cached under "DashBoardFull_" for 180 seconds.
        /// </summary>
        public Full GetFull(bool forceClearCache = false)
        {
            var cacheKey = string.Format("DashBoardFull_{0}", installAttributes.ClientId);

            Full dashboardFull = null;
            if (!forceClearCache)
            {
                dashboardFull = RedisHelper.GetCache<Full>(logger, cacheKey);
                if (dashboardFull != null)
                {
                    return dashboardFull;
                }
            }

            dashboardFull = new DashboardDataAccess(installAttributes, logger).GetFull();
            RedisHelper.SetCache<Full>(logger, cacheKey, dashboardFull, TimeSpan.FromSeconds(180));

            return dashboardFull;
        }

        /// <summary>
        /// Date-specific and uncached, like GetFinancialByDay.
        /// </summary>
        public BartabDashboard GetBartabDashboard(DateTime date)
        {
            return new DashboardDataAccess(installAttributes, logger).GetBartabDashBoard(date);
        }

        public Alerts GetAlerts()
        {
            return new DashboardDataAccess(installAttributes, logger).GetAlerts();
        }

        /// <summary>
        /// The target comes from the argument and the total is the sum of TotalPrice over all rows.
        /// For rows of 1200 and 800 the total is 2000. An empty list gives 0, and a null list makes
        /// Sum throw ArgumentNullException.
        /// </summary>
        public SaleTargetMonth GetSaleTargetMonth(List<ReportSalesByPeriod> reportSaleResponse, double monthSaleTarget)
        {
            var saleTargetMonth = new SaleTargetMonth();

            saleTargetMonth.SaleTarget = monthSaleTarget;
            saleTargetMonth.TotalSaleMonth = (double)reportSaleResponse.Sum(obj => obj.TotalPrice);
            // Called only after SaleTarget and TotalSaleMonth are both assigned.
            saleTargetMonth.SetSaleTargetPercentage();

            return saleTargetMonth;
        }

        /// <summary>
        /// Returns null when the data layer reports the save did not succeed, so callers must
        /// handle a null result.
        /// </summary>
        public SaleTargetMonth PostSaleTargetMonth(List<ReportSalesByPeriod> reportSaleResponse, double saleTargetValue)
        {
            // double.ToString formats with the current culture, so the text sent to the data layer
            // depends on the thread's culture settings.
            var saleUpdated = new DashboardDataAccess(installAttributes, logger).PostSaleTarget(saleTargetValue.ToString());

            if (saleUpdated)
            {
                // The returned target is the value read back through InstallSummaryInfoBusiness
                // after saving, not the saleTargetValue argument itself.
                var saleTargetCurrentMonth = new InstallSummaryInfoBusiness(installAttributes, logger).Get(true);

                var saleTargetMonth = new SaleTargetMonth()
                {
                    SaleTarget = saleTargetCurrentMonth.MonthSaleTarget
                };

                saleTargetMonth.TotalSaleMonth = (double)reportSaleResponse.Sum(obj => obj.TotalPrice);
                saleTargetMonth.SetSaleTargetPercentage();

                return saleTargetMonth;
            }

            return null;
        }

        public List<PaymentTypesByDateList> GetPaymentTypesByDateList(DateTime startDate, DateTime endDate)
        {
            return new DashboardDataAccess(installAttributes, logger).GetPaymentTypesByDateList(startDate, endDate);
        }

        #region Chart Methods

        /// <summary>
        /// The composite chart is cached for 86400 seconds (24 hours), far longer than its parts.
        /// forceClearCache is not passed to the inner calls, so a forced rebuild can still pick up
        /// sales lists from their own 10-minute entries.
        /// </summary>
        public Chart LoadBaseDataChart(bool forceClearCache = false)
        {
            var cacheKey = string.Format("ChartLoadBaseData_{0}", installAttributes.ClientId);

            Chart chart = null;
            if (!forceClearCache)
            {
                chart = RedisHelper.GetCache<Chart>(logger, cacheKey);
                if (chart != null)
                {
                    return chart;
                }
            }
            
            // A second instance built from the same attributes; its calls behave the same as
            // calling them on this instance.
            var dashboardBusiness = new DashboardBusiness(installAttributes, logger);
            chart = new Chart();
            chart.ReportSalesByPeriods = dashboardBusiness.DashBoardChartSalesByPeriod();
            // Arguments (false, true) select the full-period list, which queries with monthsBefore
            // -11 under its own cache key.
            chart.ReportSalesFullPeriod = dashboardBusiness.DashBoardChartSalesByPeriod(false, true);
            chart.PaymentTypesByDateList = dashboardBusiness.DashBoardChartPaymentTypeByPeriod();
            chart.CashFlowChart = dashboardBusiness.DashBoardChartCashFlowByPeriod();
            chart.SoldItens = dashboardBusiness.DashBoardChartSoldItens();
            chart.ReportSummarizedSalesDatas = dashboardBusiness.ReportSummarizedSalesDatasByPeriod();
            // Always set to an empty list; no stock movement data is loaded here.
            chart.StockMovementItemSummary = new List<SotckMovementItemSummary>();
            chart.WeekChartData = dashboardBusiness.DashBoardWeekChartData();
            
            RedisHelper.SetCache<Chart>(logger, cacheKey, chart, TimeSpan.FromSeconds(86400));

            return chart;
        }

        /// <summary>
        /// The chart argument is only read on a cache miss, and a null chart then throws
        /// NullReferenceException. Stock, financial and sales cards are fetched fresh on each miss.
        /// </summary>
        public CardsHome LoadBaseDataCardsHome(Chart chart, bool forceClearCache = false)
        {
            var cacheKey = string.Format("CardsHomeLoadBaseData_{0}", installAttributes.ClientId);

            CardsHome cardsHome = null;
            if (!forceClearCache)
            {
                cardsHome = RedisHelper.GetCache<CardsHome>(logger, cacheKey);
                if (cardsHome != null)
                {
                    return cardsHome;
                }
            }

            var dashboardBusiness = new DashboardBusiness(installAttributes, logger);
            cardsHome = new CardsHome();
            // Keeps only sales dated at or after this moment minus seven days. DateTime.Now
            // includes the time of day, so the cutoff moves through the day. This depends on the
            // chart passed in and not on this cache, so a cached CardsHome can hold a filter from
            // up to 180 s earlier.
            cardsHome.SalesByPeriods = chart.ReportSalesByPeriods.Where(x => x.OrderDate >= DateTime.Now.AddDays(-7)).ToList();
            cardsHome.StockCard = dashboardBusiness.DashBoardCardStock();
            cardsHome.FinancialCard = dashboardBusiness.DashBoardCardFinancial();
            cardsHome.SalesCard = dashboardBusiness.DashBoardCardSale();

            RedisHelper.SetCache<CardsHome>(logger, cacheKey, cardsHome, TimeSpan.FromSeconds(180));

            return cardsHome;
        }

        /// <summary>
        /// fullPeriod switches to a separate key, so the current-period list and the full-period
        /// list never overwrite each other.
        /// </summary>
        public List<ReportSalesByPeriod> DashBoardChartSalesByPeriod(bool forceClearCache = false, bool fullPeriod = false)
        {
            var cacheKey = string.Format("DashBoardChartSalesByPeriod_{0}", installAttributes.ClientId);
            if (fullPeriod)
            {
                cacheKey = string.Format("DashBoardChartSalesFullPeriod_{0}", installAttributes.ClientId);
            }

            List<ReportSalesByPeriod> salesByPeriod = null;

            if (!forceClearCache)
            {
                salesByPeriod = RedisHelper.GetCache<List<ReportSalesByPeriod>>(logger, cacheKey);
                if (salesByPeriod != null)
                {
                    return salesByPeriod;
                }
            }

            // -11 when fullPeriod is true and 0 otherwise; the data layer receives this number as
            // its months offset.
            var monthsBefore = fullPeriod ? -11 : 0;
            salesByPeriod = new DashboardDataAccess(installAttributes, logger).DashBoardChartSalesByPeriod(monthsBefore);

            // Cached for 10 minutes, longer than the 180 seconds used by the dashboard getters.
            RedisHelper.SetCache<List<ReportSalesByPeriod>>(logger, cacheKey, salesByPeriod, TimeSpan.FromMinutes(10));

            return salesByPeriod;
        }

        /// <summary>
        /// Uncached; LoadBaseDataChart relies on its own 24-hour entry to limit how often this
        /// runs.
        /// </summary>
        public List<PaymentTypesByDateList> DashBoardChartPaymentTypeByPeriod()
        {
            return new DashboardDataAccess(installAttributes, logger).DashBoardChartPaymentTypeByPeriod();
        }

        public List<SoldItens> DashBoardChartSoldItens()
        {
            return new DashboardDataAccess(installAttributes, logger).DashBoardChartSoldItens();
        }

        public List<WeekChartData> DashBoardWeekChartData()
        {
            return new DashboardDataAccess(installAttributes, logger).DashBoardWeekChartData();
        }

        public StockCard DashBoardCardStock()
        {
            return new DashboardDataAccess(installAttributes, logger).DashBoardCardStock();
        }

        /// <summary>
        /// The card comes from the data layer first; the banking balance is then replaced from the
        /// bank statement when an account exists.
        /// </summary>
        public FinancialCard DashBoardCardFinancial()
        {
            var financialCard = new DashboardDataAccess(installAttributes, logger).DashBoardCardFinancial();

            var bankStatementBusiness = new BankStatementBusiness(installAttributes, logger);
            var financialAccount = bankStatementBusiness.GetBankingAccount();

            // Without a banking account the card keeps whatever BankingBalance the data layer
            // filled in.
            if (financialAccount == null)
                return financialCard;

            // Any exception while fetching the statement or reading CurrentBalance, including a
            // null statement, leaves the card with a zero balance instead of failing the whole
            // card. GetBankingAccount sits outside this try, so its exceptions still propagate.
            try
            {
                var bankStatement = bankStatementBusiness.GetBankStatement(financialAccount.AccountID);

                financialCard.BankingBalance = bankStatement.CurrentBalance;
            }
            catch
            {
                financialCard.BankingBalance = 0;
            }

            return financialCard;
        }

        public SalesCard DashBoardCardSale()
        {
            return new DashboardDataAccess(installAttributes, logger).DashBoardCardSale();
        }

        public CashFlowChart DashBoardChartCashFlowByPeriod()
        {
            return new DashboardDataAccess(installAttributes, logger).DashBoardChartCashFlowByPeriod();
        }

        /// <summary>
        /// Covers the current calendar month, computed when the method runs and never cached here.
        /// </summary>
        public List<ReportSummarizedSalesData> ReportSummarizedSalesDatasByPeriod()
        {
            // Always the first day of today's month: for any day in March, initDate is March 1.
            var initDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // One month later, so March gives April 1, and December rolls over to January 1 of the
            // next year. AddDays(0) leaves the value unchanged.
            var endDate = initDate.AddMonths(1).AddDays(0);

            // Both bounds are passed to the data layer as yyyy-MM-dd strings rather than as
            // DateTime values.
            var initDateSql = string.Format("{0:yyyy-MM-dd}", initDate);
            var endDateSql = string.Format("{0:yyyy-MM-dd}", endDate);

            return new DashboardDataAccess(installAttributes, logger).DashBoardChartSummarizedSalesByPeriod(initDateSql, endDateSql);
        }

        #endregion
    }
}
