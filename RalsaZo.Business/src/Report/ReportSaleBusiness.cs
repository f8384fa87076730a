using RalsaZo.Business.Configuration;
using RalsaZo.Business.Queue;
using RalsaZo.Business.UpStore;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Report;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Report;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Transactions;

namespace RalsaZo.Business.Report
{
    public class ReportSaleBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly ReportSaleDataAccess reportSaleDataAccess;
        private readonly PermissionConfigurationBusiness permissionConfigurationBusiness;
        private readonly AwsFennovio awsFennovio;
        private readonly UserQueueBusiness userQueueBusiness;
        private readonly InstallSummaryInfoBusiness installSummaryInfoBusiness;

        /// <summary>
        /// Only stores the injected services; no null checks, so a missing dependency surfaces on
        /// first use.
        /// </summary>
        public ReportSaleBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, ReportSaleDataAccess reportSaleDataAccess, PermissionConfigurationBusiness permissionConfigurationBusiness, AwsFennovio awsFennovio
            , UserQueueBusiness userQueueBusiness, InstallSummaryInfoBusiness installSummaryInfoBusiness)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.reportSaleDataAccess = reportSaleDataAccess;
            this.permissionConfigurationBusiness = permissionConfigurationBusiness;
            this.awsFennovio = awsFennovio;
            this.userQueueBusiness = userQueueBusiness;
            this.installSummaryInfoBusiness = installSummaryInfoBusiness;
        }
        #region export via queue

        /// <summary>
        /// Colunas válidas para sort no relatório por forma de pagamento.
        /// </summary>
        public static readonly ISet<string> ByPaymentTypeSortColumns = new HashSet<string> { "PaymentType", "PaymentCondition", "Total" };

        /// <summary>
        /// Colunas válidas para sort no relatório por PDV.
        /// </summary>
        public static readonly ISet<string> ByPosSortColumns = new HashSet<string> { "Seller", "Operator", "Product", "Pos", "ItemPrice", "Quantity", "Total", "Discount", "TotalService" };

        /// <summary>
        /// Colunas válidas para sort no relatório por vendedor.
        /// </summary>
        public static readonly ISet<string> BySellerSortColumns = new HashSet<string> { "Seller", "Product", "Quantity", "Total", "Commission", "SubTotal" };

        /// <summary>
        /// Colunas válidas para sort no relatório de vendas por vendedor (ticket).
        /// </summary>
        public static readonly ISet<string> TicketBySellerSortColumns = new HashSet<string> { "Seller", "Quantity", "Total", "Type" };

        /// <summary>
        /// Colunas válidas para sort no relatório por total (produtos).
        /// </summary>
        public static readonly ISet<string> ByTotalSortColumns = new HashSet<string> { "Product", "Category", "SubCategory", "Quantity", "AveragePrice", "TotalPrice", "AverageCost", "TotalCost", "ProfitMargin", "Profitability", "SubTotal" };

        /// <summary>
        /// Colunas válidas para sort no relatório por período.
        /// </summary>
        public static readonly ISet<string> ByPeriodSortColumns = new HashSet<string> { "OrderID", "OrderOrigin", "OrderDate", "Client", "Seller", "TotalPrice", "TotalProducts", "TotalService", "Shipping", "Discount", "GrossValue", "DeliveryTypeName", "InvoiceNumber", "InvoiceModel" };

        /// <summary>
        /// Colunas válidas para sort no relatório por desconto.
        /// </summary>
        public static readonly ISet<string> ByDiscountSortColumns = new HashSet<string> { "OrderID", "OrderOrigin", "OrderDate", "Operator", "TotalDiscount", "DiscountValue", "GrossSaleValue", "NetSaleValue", "DevolutionValue" };

        /// <summary>
        /// Colunas válidas para sort no relatório de consignação.
        /// </summary>
        public static readonly ISet<string> ConsignedSortColumns = new HashSet<string> { "ClientName", "ConsignmentDate", "Contact", "Email", "OrderDate", "OrderId", "Product", "TotalPrice" };

        /// <summary>
        /// Colunas válidas para sort no relatório por CFOP.
        /// </summary>
        public static readonly ISet<string> ByCfopSortColumns = new HashSet<string> { "CfopCode", "ProductName", "Quantity", "Discount", "AverangePrice", "Total", "IcmsValueTax", "PisValueTax", "CofinsValueTax", "IpiValueTax", "IiValueTax" };

        #endregion
    }
}
