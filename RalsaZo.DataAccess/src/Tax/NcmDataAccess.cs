/*
 * Reads NCM records through named database queries in the same way as the CEST access, and adds an
 * autocomplete that also attaches IBPT tax data. That variant first loads the company record to
 * pass its billing-address state. It then runs one query that returns two result sets and links
 * each NCM row to its IBPT row in memory. ListByCodeList sends the codes as a one-column
 * table-valued parameter with the install's client id.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using RalsaZo.DataAccess.Person;
using RalsaZo.Models.Person;

namespace RalsaZo.DataAccess.Tax
{
    public class NcmDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public NcmDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Ncm> List()
        {
            var parameters = new DynamicParameters();

            return Database.Query<Ncm>("NcmList", parameters, this.logger);
        }

        public List<Ncm> Autocomplete(string searchTerm, int top)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("searchTerm", searchTerm);
            parameters.Add("top", top);

            return Database.Query<Ncm>("NcmAutocomplete", parameters, this.logger);
        }

        /// <summary>
        /// A company lookup runs on every call, and its BillingAddress must be non-null or reading
        /// State throws before the query runs.
        /// </summary>
        public List<Ncm> AutocompleteWithIBPT(string searchTerm, int top)
        {
            long ncm_code;

            var company = new CompanyDataAccess(installAttributes, this.logger).GetFull();
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("searchTerm", searchTerm);
            parameters.Add("top", top);
            parameters.Add("state", company.BillingAddress.State);

            ResultMultiple<Ncm, TaxIBPT> query = Database.QueryMultiple<Ncm, TaxIBPT>("NcmAutocompleteWithIBPT", parameters, this.logger,180);

            var ncm = query.Result1;
            var ibpt = query.Result2;

            // NcmCode is text and IBPT.NCM is a number, so each code is parsed first: "01012100"
            // becomes 1012100 and matches that IBPT row, while an unparsable code leaves ncm_code
            // at 0. Items with no matching row get a null IBPT.
            foreach (var item in ncm)
            {
                long.TryParse(item.NcmCode, out ncm_code);
                item.IBPT = ibpt.FirstOrDefault(x => x.NCM == ncm_code);
            }

            return ncm;
        }

        public List<Ncm> ListByCodeList(List<string> codeList)
        {
            var dtCodeList = CreateCodeListParameter(codeList);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("NcmCodeList", Database.GetTableValueParameter(dtCodeList, "dbo.NcmCodeListTableType"));

            return Database.Query<Ncm>("NcmListByCodeList", parameters, this.logger);
        }

        /// <summary>
        /// Adds one row per code, in list order, keeping any duplicates.
        /// </summary>
        private DataTable CreateCodeListParameter(List<string> codeList)
        {
            var dtCodeList = new DataTable();
            dtCodeList.Columns.Add("Ncm", typeof(string));

            foreach (var item in codeList)
            {
                dtCodeList.Rows.Add(item);
            }

            return dtCodeList;
        }
    }
}
