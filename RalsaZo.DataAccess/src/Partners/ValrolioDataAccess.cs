/*
 * Loads the sales and financial file data for one close operation in the injected install. Each
 * file comes from one stored procedure that returns several result sets, which are then shaped
 * into a file object.
 */
using RalsaZo.Models.Partners.Valrolio;
using RalsaZo.Models.Catalog;
using Dapper;
using System.Linq;
using RalsaZo.Utils;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Partners
{
    public class ValrolioDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        public ValrolioDataAccess(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The first set gives the single R01 header, or the default when that set is empty, and
        /// the second gives the R02 rows. Each R02 then receives the R03 and R05 rows sharing its
        /// CONTA: two R03 rows with CONTA 7 both go to the R02 with CONTA 7, and rows whose CONTA
        /// matches no R02 are dropped.
        /// </summary>
        public SalesFile GetSalesFile(int closeOperationID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("CloseOperationID", closeOperationID);
            var multiple = Database.QueryMultiple<R01, R02, R03, R05>("ValrolioSalesFile", parameters,logger, 180);
            SalesFile salesFile = new SalesFile
            {
                r01 = multiple.Result1.FirstOrDefault(),
                r02s = multiple.Result2.ToList()
            };

            salesFile.r02s.ForEach(r02 =>
            {
                r02.r03s = multiple.Result3.Where(x => x.CONTA == r02.CONTA).ToList();
                r02.r05s = multiple.Result4.Where(x => x.CONTA == r02.CONTA).ToList();
            });

            return salesFile;
        }
        /// <summary>
        /// Same shape with two sets: the FR01 header from the first set and the FR02 rows as a flat
        /// list, with no nesting by key.
        /// </summary>
        public FinancialFile GetFinancialFile(int closeOperationID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("CloseOperationID", closeOperationID);
            var multiple = Database.QueryMultiple<FR01, FR02>("ValrolioFinancialFile", parameters,logger, 180);

            FinancialFile financialFile = new FinancialFile
            {
                r01 = multiple.Result1.FirstOrDefault(),
                r02s = multiple.Result2.ToList()
            };

            return financialFile;
        }
    }
}
