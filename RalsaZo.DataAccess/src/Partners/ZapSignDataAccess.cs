/*
 * Saves signature documents and their signers for the current install. Insert and update both turn
 * the document's signers into a DataTable and pass it as a table-valued parameter of type
 * dbo.DocumentToSignSignerTableType, alongside the document fields. DocumentSignGet reverses this
 * by reading a document and its signers from two result sets and attaching the signers back to the
 * document. Delete works from the external ID alone.
 */
using System.Collections.Generic;
using System.Data;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.TecBan;
using RalsaZo.Models.Partners.ZapSign;
using RalsaZo.Utils;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using Dapper;

namespace RalsaZo.DataAccess.Partners
{
    public class ZapSignDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ZapSignDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void DocumentToSignInsert(Doc doc, int originID)
        {
            DataTable documentToSignSignerList = CreateDocumentToSignSignerParameter(doc.signers);
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            // originID and the folder path are sent only on insert. The update sends the token,
            // status and external ID, but no origin or path.
            parameters.Add("OriginID", originID);
            parameters.Add("Path", doc.folder_path);
            parameters.Add("DocumentToken", doc.token);
            parameters.Add("SendDate", doc.created_at);
            parameters.Add("ExternalID", doc.external_id);
            parameters.Add("DocumentToSignSignerList", Database.GetTableValueParameter(documentToSignSignerList, "dbo.DocumentToSignSignerTableType"));

            Database.Execute("DocumentToSignInsert", parameters, logger);
        }

        public void DocumentToSignUpdate(Doc doc)
        {
            DataTable documentToSignSignerList = CreateDocumentToSignSignerParameter(doc.signers);
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("DocumentToken", doc.token);
            // The document's status is passed as IsSigned, in the same way that each signer's
            // status fills that signer's IsSigned column.
            parameters.Add("IsSigned", doc.status);
            parameters.Add("ExternalID", doc.external_id);
            parameters.Add("DocumentToSignSignerList", Database.GetTableValueParameter(documentToSignSignerList, "dbo.DocumentToSignSignerTableType"));

            Database.Execute("DocumentToSignUpdate", parameters, logger);
        }

        /// <summary>
        /// Rows are filled by position, so the order of the values in Rows.Add must follow the
        /// column order defined here. SignedDate is typed DateTime, while IsSigned is a string.
        /// </summary>
        private DataTable CreateDocumentToSignSignerParameter(List<Signer> signerList)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("SignerName", typeof(string));
            tb.Columns.Add("SignerEmail", typeof(string));
            tb.Columns.Add("SignerToken", typeof(string));
            tb.Columns.Add("IsSigned", typeof(string));
            tb.Columns.Add("SignedDate", typeof(System.DateTime));
            tb.Columns.Add("ExternalID", typeof(string));

            // A null list yields an empty table that still has its columns. The command therefore
            // receives an empty signer set instead of a missing parameter.
            if (signerList == null)
                return tb;

            signerList.ForEach(s =>
            {
                tb.Rows.Add(s.name, s.email, s.token, s.status, s.signed_at, s.external_id);
            });

            return tb;
        }

        public void DocumentToSignDelete(string externalID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ExternalID", externalID);

            Database.Execute("DocumentToSignDelete", parameters, logger);
        }

        public Doc DocumentSignGet(string externalID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ExternalID", externalID);

            ResultMultiple<Doc, Signer> result = Database.QueryMultiple<Doc, Signer>("DocumentSignGet", parameters, logger);

            // Only the first document row is used. When there is none, null is returned and the
            // signer set is ignored.
            Doc doc = result.Result1.FirstOrDefault();
            if (doc == null) return null;

            doc.signers = result.Result2;
            return doc;
        }
    }
}
