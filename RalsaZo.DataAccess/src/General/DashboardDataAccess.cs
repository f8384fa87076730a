/*
 * Reads dashboard figures for a single install from SQL Server stored procedures and maps the rows
 * into dashboard model objects. Every method builds a Dapper parameter set holding the install's
 * ClientId and passes it, with the shared logger, to the static Database helper. Procedures that
 * return several result sets are read with QueryMultiple: the first row of the first set becomes
 * the parent object, and each later set is attached to it as a list. The class keeps no state
 * beyond the two injected dependencies, so its methods can be called in any order.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.General.Dashboard;
using RalsaZo.Models.Report;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using CashFlow = RalsaZo.Models.Financial.CashFlow;
namespace RalsaZo.DataAccess.General
{
    using Financial = RalsaZo.Models.General.Dashboard.Financial;
    using Stock = RalsaZo.Models.General.Dashboard.Stock;

    public class DashboardDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every query sends as the install identifier, so each result is
        /// limited to the configured install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to every Database call, so the helper can log each query.
        /// </summary>
        private readonly ILogger logger;

        public DashboardDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The type arguments must follow the order in which DashBoardInfoGet returns its result
        /// sets, because Result1 to Result3 are filled by position. If the first set has no row,
        /// the method returns null and the graph sets are never attached. The fourth argument, 3 *
        /// 60 = 180, is the longer limit also given to the other calls that read several sets.
        /// </summary>
        public Dashboard GetDashBoard()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var returnValue = Database.QueryMultiple<Dashboard, DashboardFinancialGraph, DashboardSalesGraph>("DashBoardInfoGet", parameters, logger, 3 * 60);
            var dashBoard = returnValue.Result1.FirstOrDefault();
            if (dashBoard == null) return null;
            dashBoard.DashBoardFinancialGraph = returnValue.Result2;
            dashBoard.DashBoardSalesGraph = returnValue.Result3;

            return dashBoard;
        }

        /// <summary>
        /// Expects at most one row. QuerySingleOrDefault gives null when there is none, and this
        /// method returns that value unchanged.
        /// </summary>
        public Dashboard GetFinancialByDay(DateTime date)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("date", date);
            return Database.QuerySingleOrDefault<Dashboard>("DashBoardFinancialByDayGet", parameters, logger);
        }


        /// <summary>
        /// The date is sent only when its year is 2017 or later. For example, default(DateTime),
        /// with year 1, leaves out currentDate, so the procedure runs without that parameter. The
        /// four graph sets are attached in the order Result2 to Result5 only after a header row has
        /// been found.
        /// </summary>
        public BartabDashboard GetBartabDashBoard(DateTime date)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (date.Year >= 2017)
            {
                parameters.Add("currentDate", date);
            }

            var returnValue = Database.QueryMultiple<BartabDashboard, BartabDashboardFinancialGraph, BartabDashboardClientCountGraph, BartabDashboardWeekGraph, BartabDashboardHourGraph>("BartabDashBoardGet", parameters, logger, 3 * 60);
            var dashBoard = returnValue.Result1.FirstOrDefault();
            if (dashBoard == null) return null;
            dashBoard.BartabDashBoardFinancialGraph = returnValue.Result2;
            dashBoard.BartabDashBoardClientCountGraph = returnValue.Result3;
            dashBoard.BartabDashBoardWeekGraph = returnValue.Result4;
            dashBoard.BartabDashBoardHourGraph = returnValue.Result5;

            return dashBoard;
        }

        /// <summary>
        /// Same header-then-lists pattern as GetDashBoard. A missing header row returns null, and
        /// in that case PaymentTypes and SalesPerHour are never read.
        /// </summary>
        public Home GetHome()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var returnValue = Database.QueryMultiple<Home, HomePaymentType, HomeSalesPerHour>("DashBoardHome", parameters, logger, 3 * 60);
            var dashBoardHome = returnValue.Result1.FirstOrDefault();
            if (dashBoardHome == null) return dashBoardHome;
            dashBoardHome.PaymentTypes = returnValue.Result2;
            dashBoardHome.SalesPerHour = returnValue.Result3;

            return dashBoardHome;

        }

        /// <summary>
        /// The first set gives the summary row and the second fills TopPayable. The method returns
        /// null when the summary set is empty.
        /// </summary>
        public Financial GetFinancial()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var returnValue = Database.QueryMultiple<Financial, FinancialTopPayable>("DashBoardFinancial", parameters, logger, 3 * 60);
            var dashBoardFinancial = returnValue.Result1.FirstOrDefault();
            if (dashBoardFinancial == null) return dashBoardFinancial;
            dashBoardFinancial.TopPayable = returnValue.Result2;
            return dashBoardFinancial;

        }

        /// <summary>
        /// LastSales comes from the second result set and is attached only when DashBoardSales
        /// returns a summary row.
        /// </summary>
        public Sales GetSales()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var returnValue = Database.QueryMultiple<Sales, LastSale>("DashBoardSales", parameters, logger, 3 * 60);
            var dashBoardSales = returnValue.Result1.FirstOrDefault();
            if (dashBoardSales == null) return dashBoardSales;
            dashBoardSales.LastSales = returnValue.Result2;
            return dashBoardSales;

        }

        /// <summary>
        /// Stock is the alias declared inside the namespace. The second set fills TopItems and the
        /// third fills StockLevels, matched by position to the type arguments.
        /// </summary>
        public Stock GetStock()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var returnValue = Database.QueryMultiple<Stock, StockTopItem, StockLevel>("DashBoardStock", parameters, logger, 3 * 60);
            var dashBoardStock = returnValue.Result1.FirstOrDefault();
            if (dashBoardStock == null) return dashBoardStock;
            dashBoardStock.TopItems = returnValue.Result2;
            dashBoardStock.StockLevels = returnValue.Result3;

            return dashBoardStock;

        }

        /// <summary>
        /// Reads five result sets in one round trip. Reordering the type arguments or the
        /// assignments would put rows into the wrong lists, because each set is matched only by its
        /// position.
        /// </summary>
        public Full GetFull()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            var returnValue = Database.QueryMultiple<Full, FullLastSale, FullLowStockItem, FullTopSeller, FullNextPayable>("DashBoardFull", parameters, logger, 3 * 60);
            var dashBoard = returnValue.Result1.FirstOrDefault();
            if (dashBoard == null) return dashBoard;
            dashBoard.LastSales = returnValue.Result2;
            dashBoard.LowStockItems = returnValue.Result3;
            dashBoard.TopSellers = returnValue.Result4;
            dashBoard.NextPayables = returnValue.Result5;
            return dashBoard;

        }

        /// <summary>
        /// Returns only the first row, mapped to Alerts, and any further rows are ignored.
        /// </summary>
        public Alerts GetAlerts()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            return Database.QueryFirstOrDefault<Alerts>("DashBoardAlerts", parameters, logger);
        }

        /// <summary>
        /// Stores the sale target through PersonAttributeCheckDoAction with fixed values: person 1,
        /// attribute type 150 and InSystem 0. The string is passed through without any parsing. The
        /// method returns true once Execute returns, without inspecting any outcome from the call.
        /// </summary>
        public bool PostSaleTarget(string saleTargetValue)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("@InstallID", installAttributes.ClientId);
            parameters.Add("@PersonID", 1);
            parameters.Add("@TypeID", 150);
            parameters.Add("@InSystem", 0);
            parameters.Add("@TypeValue", saleTargetValue);

            Database.Execute("PersonAttributeCheckDoAction", parameters, logger, 3 * 60);
            return true;
        }

        /// <summary>
        /// Both dates are passed unchanged. Any range checking, such as a start date after the end
        /// date, is left to the procedure.
        /// </summary>
        public List<PaymentTypesByDateList> GetPaymentTypesByDateList(DateTime startDate, DateTime endDate)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("@installID", installAttributes.ClientId);
            parameters.Add("@startDate", startDate);
            parameters.Add("@endDate", endDate);

            var dashBoardPaymentType = Database.Query<PaymentTypesByDateList>("PaymentTypeByDateList", parameters, logger);
            return dashBoardPaymentType;
        }

        /// <summary>
        /// Both null and 0 leave out MounthStartIndex, so the procedure receives no value for it. A
        /// value such as 3 is sent as given.
        /// </summary>
        public List<ReportSalesByPeriod> DashBoardChartSalesByPeriod(int? mounthStartIndex = null)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (mounthStartIndex.HasValue && mounthStartIndex != 0)
            {
                parameters.Add("MounthStartIndex", mounthStartIndex);
            }

            var dashBoardSalesByPeriod = Database.Query<ReportSalesByPeriod>("DashBoardChartSalesByPeriod", parameters, logger);
            return dashBoardSalesByPeriod;
        }

        /// <summary>
        /// The dates arrive as strings and are forwarded without conversion. The three channel
        /// flags pdv, erp and ecommerce are always 1, so this call never filters the summary by
        /// channel.
        /// </summary>
        public List<ReportSummarizedSalesData> DashBoardChartSummarizedSalesByPeriod(string startDate, string endDate)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("startDate", startDate);
            parameters.Add("endDate", endDate);
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("pdv", 1);
            parameters.Add("erp", 1);
            parameters.Add("ecommerce", 1);

            var dashBoardSalesByPeriod = Database.Query<ReportSummarizedSalesData>("ReportSummarizedSalesData", parameters, logger);
            return dashBoardSalesByPeriod;
        }

        /// <summary>
        /// Sends only the install identifier, so the period covered is whatever the procedure
        /// chooses.
        /// </summary>
        public List<PaymentTypesByDateList> DashBoardChartPaymentTypeByPeriod()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            
            var dashBoardSalesByPeriod = Database.Query<PaymentTypesByDateList>("DashBoardChartPaymentTypeByPeriod", parameters, logger);
            return dashBoardSalesByPeriod;
        }

        /// <summary>
        /// Returns the procedure's rows as a list with no further processing.
        /// </summary>
        public List<SoldItens> DashBoardChartSoldItens()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var soldItens = Database.Query<SoldItens>("DashBoardChartSoldItens", parameters, logger);
            return soldItens;
        }

        /// <summary>
        /// When today is null, the today parameter is left out. Otherwise its value is sent as
        /// given.
        /// </summary>
        public List<WeekChartData> DashBoardWeekChartData(DateTime? today = null)
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (today != null)
            {
                parameters.Add("today", today.Value);
            }
            var weekChartData = Database.Query<WeekChartData>("DashBoardWeekChartData", parameters, logger);
            return weekChartData;
        }

        /// <summary>
        /// All four result sets map to the same CashFlow type, so only their position tells them
        /// apart: paid, payable, received, then receivable.
        /// </summary>
        public CashFlowChart DashBoardChartCashFlowByPeriod()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var returnValue = Database.QueryMultiple<CashFlow, CashFlow, CashFlow, CashFlow>("DashBoardChartCashFlowByPeriod", parameters, logger, 3 * 60);
            // The chart is created before any check, so the method never returns null, even when
            // the procedure returns no data.
            var cashFlowChart = new CashFlowChart();
            // Every assignment below is guarded by this same test on Result1. When Result1 is
            // null, none of the four properties is set and the chart is returned as constructed.
            if (returnValue.Result1 != null)
                cashFlowChart.CashFlowPaid = returnValue.Result1;
            if (returnValue.Result1 != null)
                cashFlowChart.CashFlowPayable = returnValue.Result2;
            if (returnValue.Result1 != null)
                cashFlowChart.CashFlowReceived = returnValue.Result3;
            if (returnValue.Result1 != null)
                cashFlowChart.CashFlowReceivable = returnValue.Result4;
            return cashFlowChart;
        }
        /// <summary>
        /// Each of the three card methods returns the first row of its procedure, mapped to the
        /// card type, or whatever QueryFirstOrDefault returns when no row exists.
        /// </summary>
        public StockCard DashBoardCardStock()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var stockCard = Database.QueryFirstOrDefault<StockCard>("DashBoardCardStock", parameters, logger);
            return stockCard;
        }

        public FinancialCard DashBoardCardFinancial()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var financialCard = Database.QueryFirstOrDefault<FinancialCard>("DashBoardCardFinancial", parameters, logger);
            return financialCard;
        }

        public SalesCard DashBoardCardSale()
        {
            var parameters = new Dapper.DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            var saleCard = Database.QueryFirstOrDefault<SalesCard>("DashBoardCardSale", parameters, logger);
            return saleCard;
        }



    }
}
