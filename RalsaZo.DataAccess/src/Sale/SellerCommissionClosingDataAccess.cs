/*
 * Stores and reads seller commission closings for the current install. Insert turns the closing's
 * commission list into a DataTable and sends it as a table-valued parameter together with the
 * closing header, then returns the scalar the database gives back. Get reads one closing by id.
 * Both scope their call with installID taken from InstallAttributes.ClientId, which is set once in
 * the constructor.
 */
using Dapper;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;
using RalsaZo.Erp.Interfaces.Logging;
using System.Data;

namespace RalsaZo.DataAccess.Sale
{ 
    public class SellerCommissionClosingDataAccess
    {

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public SellerCommissionClosingDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public int Insert(SellerCommissionClosing sellerCommissionClosing)
        {
            var sellerCommissionList = CreateSellerCommissionListParameter(sellerCommissionClosing.SellerCommissionList);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("observation", sellerCommissionClosing.Description);
            parameters.Add("closingDate", sellerCommissionClosing.ClosingDate);
            parameters.Add("totalValue", sellerCommissionClosing.TotalValue);
            // The DataTable's columns must line up with dbo.SellerCommissionTableType, and the
            // table is sent even when it has no rows.
            parameters.Add("sellerCommissionList", Database.GetTableValueParameter(sellerCommissionList, "dbo.SellerCommissionTableType"));

            return Database.ExecuteScalar("SellerCommissionClosingInsert", parameters, logger);
        }

        /// <summary>
        /// Builds a four-column table in the fixed order of id, employee id, employee name and
        /// commission value. Rows.Add fills values by position, so reordering either the columns or
        /// the arguments shifts the data into the wrong columns. A null or empty list yields the
        /// columns with no rows, and two commissions yield two rows.
        /// </summary>
        private DataTable CreateSellerCommissionListParameter(List<SellerCommission> SellerCommission)
        {
            var dataTable = new DataTable();

            dataTable.Columns.Add("SellerCommissionID", typeof(int));
            dataTable.Columns.Add("EmployeeID", typeof(int));
            dataTable.Columns.Add("Employee", typeof(string));
            dataTable.Columns.Add("CommissionValue", typeof(decimal));

            if (SellerCommission != null && SellerCommission.Count > 0)
            {
                foreach (var item in SellerCommission)
                {
                    dataTable.Rows.Add(
                        item.SellerCommissionID,
                        item.EmployeeID,
                        item.Employee,
                        item.CommissionValue
                    );
                }
            }

            return dataTable;
        }

        public SellerCommissionClosing Get(int sellerCommissionClosingID)
        {

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SellerCommissionClosingID", sellerCommissionClosingID);


            return Database.QuerySingleOrDefault<SellerCommissionClosing>("SellerCommissionClosingGet", parameters, logger);
        }

    }
}
