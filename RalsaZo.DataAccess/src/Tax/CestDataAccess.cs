/*
 * Reads CEST records through named database queries and returns each result as a list of Cest.
 * List sends no parameters, and Autocomplete passes the search term and row limit through
 * unchanged. ListByCodeList packs the requested codes into a one-column table, sent as a
 * table-valued parameter together with the install's client id. The logger is handed to every
 * query.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Tax
{
    public class CestDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CestDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Cest> List()
        {
            return Database.Query<Cest>("CestList", new DynamicParameters(), this.logger);
        }

        public List<Cest> Autocomplete(string searchTerm, int top)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("searchTerm", searchTerm);
            parameters.Add("top", top);

            return Database.Query<Cest>("CestAutocomplete", parameters, this.logger);
        }

        /// <summary>
        /// Only this method sends installID. A null codeList throws in CreateCodeListParameter
        /// before any query runs, and an empty list still sends a table with no rows.
        /// </summary>
        public List<Cest> ListByCodeList(List<string> codeList)
        {
            var dtCodeList = CreateCodeListParameter(codeList);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("CestList", Database.GetTableValueParameter(dtCodeList, "dbo.CestListTableType"));

            return Database.Query<Cest>("CestListByCodeList", parameters, this.logger);
        }

        private DataTable CreateCodeListParameter(List<string> codeList)
        {
            var dtCodeList = new DataTable();
            dtCodeList.Columns.Add("Cest", typeof(string));

            foreach (var item in codeList)
            {
                dtCodeList.Rows.Add(item);
            }

            return dtCodeList;
        }
    }
}
