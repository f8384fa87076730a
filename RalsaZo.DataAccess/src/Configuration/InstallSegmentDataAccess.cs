/*
 * Reads, updates and resolves the install's business segment through stored procedures. List loads
 * the segments and derives a lowercase, hyphenated Code from each Name. Update stores the chosen
 * SegmentID for the install identified by installAttributes.ClientId. GetSegmentByCnae packs the
 * caller's CNAE entries into a table-valued parameter, lets the database pick the segment ID and
 * writes that ID back onto the same object.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Configuration
{
    public class InstallSegmentDataAccess
    {
        readonly private InstallAttributes installAttributes;
        readonly private ILogger logger;

        public InstallSegmentDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<InstallSegment> List()
        {
            // The list procedure is called with no parameters, so unlike the other calls here it
            // is not given the install's ClientId.
            var result = Database.Query<InstallSegment>("InstallSegmentList", null, logger);

            foreach (var segment in result)
                segment.Code = Text.RemoveSpecialCharacters(segment.Name.ToLower().Replace(" ", "-"), true, true, true, true, "-");

            return result;
        }

        public InstallSegment Update(InstallSegment installSegment)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SegmentID", installSegment.SegmentID);

            // Only the SegmentID is sent, and nothing is read back, so the returned object is the
            // input unchanged.
            Database.Execute("InstallSegmentUpdate", parameters, logger);

            return installSegment;
        }

        public InstallSegment GetSegmentByCnae(InstallSegment installSegment)
        {
            // A null InstallCnaeList still yields an empty table, so the procedure is called in
            // every case.
            DataTable installCnaeList = CreateInstallCnaeParameter(installSegment.InstallCnaeList);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InstallCnaeList", Database.GetTableValueParameter(installCnaeList, "dbo.InstallCnaeTableType"));

            var installSegmentID = Database.ExecuteScalar("InstallSegmentByCnaeGet", parameters, logger);

            // The passed object is changed in place and returned, so any caller holding it also
            // sees the new SegmentID.
            installSegment.SegmentID = installSegmentID;

            return installSegment;
        }

        private DataTable CreateInstallCnaeParameter(List<InstallCnae> InstallCnae)
        {
            // The Code, Description and IsMain columns shape the rows sent as
            // dbo.InstallCnaeTableType, so their order and types must stay in step with that type.
            DataTable registerInstallCnaeParameter = new DataTable();
            registerInstallCnaeParameter.Columns.Add("Code", typeof(string));
            registerInstallCnaeParameter.Columns.Add("Description", typeof(string));
            registerInstallCnaeParameter.Columns.Add("IsMain", typeof(bool));

            if (InstallCnae != null)
            {
                foreach (var cnae in InstallCnae)
                {
                    registerInstallCnaeParameter.Rows.Add(
                        cnae.Code,
                        cnae.Description,
                        cnae.IsMain
                    );
                }
            }

            return registerInstallCnaeParameter;
        }
    }
}
