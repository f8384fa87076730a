/*
 * Loads sales data for one install over a date range from stored procedures, shaped as partner
 * ingestion requests. SendPartnerSaleByPosList reads one multi-result call and splits it into
 * products, payment methods, clients and sale operations. getTicketMedio reads a single average
 * row for the same kind of range.
 */
using Dapper;
using System;
using System.Linq;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.FourReal.Api;
using RalsaZo.Utils;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Partners
{
    public class FourRealDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public FourRealDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public FourRealOperationResponse SendPartnerSaleByPosList(DateTime startDate, DateTime endDate)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);
            // Result1 through Result4 are bound by position, so this type order must match the
            // order in which the procedure returns its result sets, or columns map onto the wrong
            // model.
            var query = Database.QueryMultiple<
                ProductsLoadIngestionRequest, /*produtos ingestion*/
                PaymentMethodsLoadIngestionRequest,/*payment ingestion*/
                ClientLoadIngestionRequest,/*clients ingestion*/
                FourRealOperationRequest>( /*Lista de venda ingestion*/
                "SendPartnerSaleByPosList", param, logger, 180);

            // ToList turns each of the four results into a List for the response.
            return new FourRealOperationResponse()
            {
                ListProductsIngestion = query.Result1.ToList(),
                ListPaymentMethodsIngestion = query.Result2.ToList(),
                ListClientIngestion = query.Result3.ToList(),
                ListOperationIngestion = query.Result4.ToList()
            };
        }

        public TicketMedioRequest getTicketMedio(DateTime startDate, DateTime endDate)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("startDate", startDate);
            param.Add("endDate", endDate);

            // When the procedure returns no rows, FirstOrDefault yields the type's default (null
            // for a class), so callers must handle a missing average.
            return Database.Query<TicketMedioRequest>("SaleByPeriodTicketAverage", param, logger).FirstOrDefault();
        }
    }
}
