/*
 * Reads and updates fiscal invoice data for the current install by calling stored procedures
 * through Dapper, each scoped by installAttributes.ClientId. The paged list methods get one page
 * from Database.ExecutePagedList and rebuild a PagedList from that page's items plus the reported
 * total. The manifest list also repairs rows as it reads them: it re-parses stored XML from S3
 * when summary fields are missing, and looks up and saves a missing invoice link. The remaining
 * methods are single-call reads or writes on invoice numbers, keys, origin keys and validation
 * status.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        #region INVOICE MANIFEST

        /// <summary>
        /// Optional filters are only sent when supplied, so an omitted filter reaches the procedure
        /// as an absent parameter rather than as null or empty.
        /// </summary>
        public PagedList<InvoiceManifest> InvoiceManifestPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? status = null, int? manifestType = null, int? invoiceNumberFrom = null, int? invoiceNumberTo = null, DateTime? issueDateFrom = null, DateTime? issueDateTo = null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("page", page);
            param.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchTerm)) param.Add("SearchTerm", searchTerm);
            if (status.HasValue) param.Add("Status", status.Value);
            if (manifestType.HasValue) param.Add("ManifestType", manifestType.Value);
            if (invoiceNumberFrom.HasValue) param.Add("InvoiceNumberFrom", invoiceNumberFrom.Value);
            if (invoiceNumberTo.HasValue) param.Add("InvoiceNumberTo", invoiceNumberTo.Value);
            if (issueDateFrom.HasValue) param.Add("IssueDateFrom", issueDateFrom.Value);
            if (issueDateTo.HasValue) param.Add("IssueDateTo", issueDateTo.Value);

            // page and pageSize go both into the parameter bag and into ExecutePagedList, so the
            // procedure and the paging helper see the same values.
            var pagedRecords = Database.ExecutePagedList<InvoiceManifest>("InvoiceManifestPagedList", page, pageSize, param, logger);
            var result        = new List<InvoiceManifest>();
            var model         = new InvoiceManifest();

            // Each row may be replaced or updated in the database while the page is built, so
            // reading a page can cause S3 downloads and writes.
            foreach(var item in pagedRecords.Items)
            {
                model = item;
                string xmlContent;
                // The XML is fetched only when the row has a stored XmlUrl and lacks a supplier
                // name or has an InvoiceValue of 0. A row with a name and a value of 0 still
                // triggers the download.
                if ((string.IsNullOrEmpty(item.SupplierName) || item.InvoiceValue == 0) && !string.IsNullOrEmpty(item.XmlUrl))
                {
                    xmlContent = AmazonHelper.DownloadTextUsingS3ItemFullUrl(AmazonHelper.S3Places.XmlInvoice, installAttributes.ClientId, model.XmlUrl, null);
                    // The row is replaced by the object SaveConsultXML builds from the downloaded
                    // text, so later steps and the returned list use that object, not the original
                    // row.
                    model      = SaveConsultXML(xmlContent);
                }

                // A null or 0 InvoiceID both count as unlinked. The Danfe lookup result is written
                // back only when it is non-null and non-zero, so failed lookups cause no update.
                if (model.InvoiceID == null || model.InvoiceID == 0)
                {
                    model.InvoiceID = InvoiceManifestGetInvoiceIDByDanfe(model.Danfe);
                    if (model.InvoiceID.HasValue && model.InvoiceID != 0)
                        InvoiceManifestUpdate(model);
                }

                result.Add(model);
            }

            // The total comes from the paged query, not from result.Count, so paging metadata
            // stays correct even though only one page was processed.
            return new PagedList<InvoiceManifest>(page, pageSize, pagedRecords.TotalItems, result);
        }

        /// <summary>
        /// searchTerm is accepted but never added to the parameters, so it has no effect on the
        /// query.
        /// </summary>
        public PagedList<InvoiceManifestControl> InvoiceManifestControlGetPagedList(int invoiceManifestID, int page = 1, int pageSize = 20, string searchTerm = null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID"         , installAttributes.ClientId);
            param.Add("InvoiceManifestID" , invoiceManifestID);
            var pagedRecords = Database.ExecutePagedList<InvoiceManifestControlPagedListRecord>("InvoiceManifestControlList", page, pageSize, param, logger);
            var result       = new List<InvoiceManifestControl>();
            foreach(var item in pagedRecords.Items)
            {
                // Copies the paged record field by field into the public model. A field added to
                // both types must also be added here, or it stays at its default.
                result.Add(new InvoiceManifestControl
                {
                    InvoiceManifestControlID = item.InvoiceManifestControlID,
                    InvoiceManifestID        = item.InvoiceManifestID,
                    LastResponse             = item.LastResponse,
                    LastResponseCode         = item.LastResponseCode,
                    SendStatusID             = item.SendStatusID,
                    XmlUrl                   = item.XmlUrl,
                    EventDate                = item.EventDate,
                    Protocol                 = item.Protocol,
                    CertificateValidity      = item.CertificateValidity,
                    CertificateIssuer        = item.CertificateIssuer,
                    CertificateType          = item.CertificateType,
                    CertificateSubject       = item.CertificateSubject,
                    UseDesktop               = item.UseDesktop,
                    InstallID                = item.InstallID,
                });
            }

            return new PagedList<InvoiceManifestControl>(page, pageSize, pagedRecords.TotalItems, result);
        }

        #endregion

        public void OldUpdateAdditionalInformation(int invoiceID, string additionalInformation)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("id_omega", installAttributes.ClientId);
            param.Add("id_invoice", invoiceID);
            param.Add("ds_additional_information", additionalInformation);
            // The fisco text is always sent empty, and callers cannot supply it.
            param.Add("ds_additional_information_fisco", "");
            Database.Execute("fi_nf_sp_Invoice_UpdateAdditionalInformation", param, logger, 180);
        }

        public OrderValidationStatus OrderValidationStatusGetFromSaleOrder(int saleOrderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("id_omega", installAttributes.ClientId);
            parameters.Add("id_sale_order", saleOrderID);

            // FirstOrDefault returns null when the procedure yields no row, so callers must handle
            // a null status.
            return Database.Query<OrderValidationStatus>("fi_nfe_sp_Check_Status_Sale_Order_get", parameters, logger).FirstOrDefault();
        }

        public OrderValidationStatus OrderValidationStatusGetFromCoupon(int couponID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("id_omega", installAttributes.ClientId);
            parameters.Add("id_coupon", couponID);

            // Same pattern as the sale order check, keyed by coupon; returns null on no rows.
            return Database.Query<OrderValidationStatus>("fi_nfe_sp_Check_Status_Coupon_get", parameters, logger).FirstOrDefault();
        }

        public OrderValidationStatus OrderValidationStatusGetFromOtherInvoice(int otherInvoiceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("id_omega", installAttributes.ClientId);
            parameters.Add("id_other_invoice", otherInvoiceID);

            // Same pattern, keyed by the other-invoice ID; returns null on no rows.
            return Database.Query<OrderValidationStatus>("fi_nfe_sp_Check_Status_Other_Invoice_get", parameters, logger).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first row of InvoiceNumberGet, or null if none. incrementNumber is passed
        /// through to the procedure, so whether the stored counter advances depends on this flag.
        /// </summary>
        public InvoiceNumber InvoiceNumberGet(int invoiceModel, bool incrementNumber, bool useNewInvoiceNumberGet = false, bool? inHomologation = false)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID",             installAttributes.ClientId);
            param.Add("invoiceModelID",        invoiceModel);
            param.Add("incrementNumber",       incrementNumber);
            param.Add("useNewInvoiceNumberGet",useNewInvoiceNumberGet);
            // inHomologation is nullable, so a caller passing null sends a database null rather
            // than false.
            param.Add("inHomologation",        inHomologation);
            return Database.Query<InvoiceNumber>("InvoiceNumberGet", param, logger).FirstOrDefault();
        }

        public IList<InvoiceDisabling> GetInvoiceNumberToDisablingList()
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("id_omega", installAttributes.ClientId);
            // Returns every row the procedure yields for this install; no paging or filtering is
            // applied.
            return Database.Query<InvoiceDisabling>("fi_nf_sp_Invoice_Nf_Number_Disabling_list", param, logger);
        }

        public string GetInvoiceListByPeriod(InvoiceExportFileTypesEnum type, DateTime startDate, DateTime endDate)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("id_omega", installAttributes.ClientId);
            parameters.Add("nu_type", (int)type);
            parameters.Add("dt_start", startDate);
            parameters.Add("dt_end", endDate);

            // The reader is loaded fully into a DataTable so the first cell can be read by
            // position.
            IDataReader dataReader = Database.ExecuteReader("fi_nf_sp_GetInvoicesByPeriod", parameters, logger);

            DataTable dt = new DataTable();
            dt.Load(dataReader);

            // Expects at least one row with at least one column. With an empty result, Rows[0]
            // throws an IndexOutOfRangeException. A database null in that cell becomes an empty
            // string via DBNull.ToString.
            return dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// Sends the invoice-level origin key and ID together with one row per item, so item and
        /// header origin keys are written in a single procedure call.
        /// </summary>
        public void UpdateInvoiceOriginKey(Invoice invoice, long originKey, int originID)
        {
            var param         = new DynamicParameters();
            var originKeyList = CreateInvoiceItemOriginKeyListParameter(invoice.Items);
            param.Add("installID", installAttributes.ClientId);
            param.Add("invoiceID", invoice.InvoiceID);
            param.Add("originKey", originKey);
            param.Add("originID",  originID);
            // The DataTable is passed as a table-valued parameter of the named SQL type. Its
            // column order must match that type's column order.
            param.Add("InvoiceItemOriginKeyList", Database.GetTableValueParameter(originKeyList, "dbo.InvoiceItemOriginKeyTableType"));
            Database.Execute("InvoiceUpdateOriginKey", param, logger, 180);
        }

        /// <summary>
        /// Builds the rows for the origin key table parameter in InvoiceItem.Order sequence. A null
        /// or empty item list yields a table with the three columns and no rows, which still forms
        /// a valid empty parameter.
        /// </summary>
        private DataTable CreateInvoiceItemOriginKeyListParameter(List<InvoiceItem> items)
        {
            // OrderBy is stable, so items sharing the same Order keep their original relative
            // order, for example two items with Order 1 stay in list order.
            items = items?.OrderBy(x => x.Order).ToList();

            var dt = new DataTable();
            dt.Columns.Add("InvoiceItemID", typeof(int));
            dt.Columns.Add("ItemID", typeof(int));
            dt.Columns.Add("OriginKey", typeof(long));

            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    // Values are positional and must follow the column order defined above:
                    // InvoiceItemID, ItemID, OriginKey.
                    dt.Rows.Add(
                        item.InvoiceItemID,
                        item.ItemID,
                        item.OriginKey
                    );
                }
            }

            return dt;
        }

        public void UpdateInvoiceDanfe(int invoiceID, string invoiceDanfe)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("invoiceID", invoiceID);
            param.Add("invoiceDanfe", invoiceDanfe);
            Database.Execute("InvoiceUpdateDanfe", param, logger, 180);
        }

        /// <summary>
        /// Writes number and series together for one invoice, so passing a new number with an old
        /// series stores that mix as given.
        /// </summary>
        public void UpdateInvoiceNumber(int invoiceID, int invoiceNumber, string invoiceSerie)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("invoiceID", invoiceID);
            param.Add("invoiceNumber", invoiceNumber);
            param.Add("invoiceSerie", invoiceSerie);
            Database.Execute("InvoiceUpdateNumber", param, logger, 180);
        }

        /// <summary>
        /// invoiceNumber here is a long while InvoiceNumberGet returns an InvoiceNumber model.
        /// incrementNumber and inHomologation are forwarded as in InvoiceNumberGet, so the same
        /// nullable rule applies to inHomologation.
        /// </summary>
        public void UpdateInvoiceNumberFiscalConfiguration(int invoiceModel, long invoiceNumber, bool incrementNumber, bool? inHomologation = false)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID",      installAttributes.ClientId);
            param.Add("invoiceModel",   invoiceModel);
            param.Add("invoiceNumber",  invoiceNumber);
            param.Add("incrementNumber",incrementNumber);
            param.Add("inHomologation", inHomologation);
            Database.Execute("InvoiceNumberFiscalConfigurationUpdate", param, logger, 180);
        }
    }
}
