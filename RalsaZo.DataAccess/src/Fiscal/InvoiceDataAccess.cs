/*
 * Builds Dapper parameter sets for stored procedures and runs them through Utils.Database to
 * export invoices, list invoices a page at a time, and move invoice and invoice-control XML to S3.
 * Each method starts from a new DynamicParameters, and every method except the two S3 list methods
 * adds installAttributes.ClientId as "installID". An optional filter is added only when it has a
 * value, so an absent filter is never sent and its default is left to the procedure. The S3 work
 * runs in two steps: a List method returns up to top rows, and the matching Update method writes
 * their XML bodies and URLs back.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using Dapper;
using RalsaZo.Models.Financial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as "installID" to scope the export, update and paged-list calls.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public InvoiceDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Sends only the filters that were given to the InvoiceExport procedure and returns its
        /// rows unchanged.
        /// </summary>
        public List<RalsaZo.Models.Fiscal.InvoiceExport> Export(
          string searchTerm = null,
          int? status = new int?(),
          int? invoiceNumberFrom = new int?(),
          int? invoiceNumberTo = new int?(),
          DateTime? issueDateFrom = new DateTime?(),
          DateTime? issueDateTo = new DateTime?(),
          int? invoiceModelID = new int?(),
          string companyCnpj = null)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            // An empty string is treated the same as null, so "" never reaches the procedure as a
            // search filter.
            if (!string.IsNullOrEmpty(searchTerm))
                dynamicParameters.Add("SearchTerm", searchTerm);
            if (status.HasValue)
            {
                dynamicParameters.Add("Status", status.Value);
            }
            if (invoiceNumberFrom.HasValue)
            {
                dynamicParameters.Add("InvoiceNumberFrom", invoiceNumberFrom.Value);
            }
            if (invoiceNumberTo.HasValue)
            {
                dynamicParameters.Add("InvoiceNumberTo", invoiceNumberTo.Value);
            }
            // Only the presence of a value is tested; the full nullable date is passed as the
            // parameter.
            if (issueDateFrom.HasValue)
                dynamicParameters.Add("IssueDateFrom", issueDateFrom);
            if (issueDateTo.HasValue)
                dynamicParameters.Add("IssueDateTo", issueDateTo);
            if (invoiceModelID.HasValue)
            {
                // The argument is invoiceModelID, but the parameter is named "InvoiceModel",
                // matching the name GetPagedList uses.
                dynamicParameters.Add("InvoiceModel", invoiceModelID.Value);
            }
            if (!string.IsNullOrEmpty(companyCnpj))
                dynamicParameters.Add("CompanyCnpj", companyCnpj);
            return Utils.Database.Query<InvoiceExport>("InvoiceExport", dynamicParameters, this.logger);
        }

        /// <summary>
        /// The only parameter is top; unlike the update methods, no installID is added here.
        /// </summary>
        public List<InvoiceSendXmlToS3> ListInvoiceSendXmlToS3(int top)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("top", top);

            return Utils.Database.Query<InvoiceSendXmlToS3>("InvoiceSendXmlToS3List", dynamicParameters, this.logger);
        }

        /// <summary>
        /// Every field is added even when it is null, so each call sends all six XML bodies and all
        /// six URLs to the procedure.
        /// </summary>
        public void UpdateInvoiceSendXmlToS3(InvoiceSendXmlToS3 invoice)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("invoiceID", invoice.InvoiceID);
            dynamicParameters.Add("xml", invoice.Xml);
            dynamicParameters.Add("xmlCancel", invoice.XmlCancel);
            dynamicParameters.Add("xmlCorrection", invoice.XmlCorrection);
            dynamicParameters.Add("xmlProtocol", invoice.XmlProtocol);
            dynamicParameters.Add("xmlProtocolCancel", invoice.XmlProtocolCancel);
            dynamicParameters.Add("xmlProtocolCorrection", invoice.XmlProtocolCorrection);

            dynamicParameters.Add("xmlUrl", invoice.XmlUrl);
            dynamicParameters.Add("xmlCancelUrl", invoice.XmlCancelUrl);
            dynamicParameters.Add("xmlCorrectionUrl", invoice.XmlCorrectionUrl);
            dynamicParameters.Add("xmlProtocolUrl", invoice.XmlProtocolUrl);
            dynamicParameters.Add("xmlProtocolCancelUrl", invoice.XmlProtocolCancelUrl);
            dynamicParameters.Add("xmlProtocolCorrectionUrl", invoice.XmlProtocolCorrectionUrl);

            // Passes 180 as an extra argument to Execute, which the list calls do not do.
            Utils.Database.Execute("InvoiceSendXmlToS3Update", dynamicParameters, this.logger, 180);
        }

        public List<InvoiceControlSendXmlToS3> ListInvoiceControlSendXmlToS3(int top)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("top", top);

            return Utils.Database.Query<InvoiceControlSendXmlToS3>("InvoiceControlSendXmlToS3List", dynamicParameters, this.logger);
        }

        /// <summary>
        /// Uses the same pattern as UpdateInvoiceSendXmlToS3, but with a single XML body and its
        /// URL keyed by invoiceControlID.
        /// </summary>
        public void UpdateInvoiceControlSendXmlToS3(InvoiceControlSendXmlToS3 invoiceControl)
        {
            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", installAttributes.ClientId);
            dynamicParameters.Add("invoiceControlID", invoiceControl.InvoiceControlID);
            dynamicParameters.Add("xml", invoiceControl.Xml);
            dynamicParameters.Add("xmlUrl", invoiceControl.XmlUrl);

            Utils.Database.Execute("InvoiceControlSendXmlToS3Update", dynamicParameters, this.logger, 180);
        }

        /// <summary>
        /// With no arguments it asks for page 1 of 20 rows. InHomologatin defaults to false rather
        /// than null, so InHomologation=false is sent unless a caller passes null explicitly.
        /// </summary>
        public PagedList<Invoice> GetPagedList(
          int page = 1,
          int pageSize = 20,
          string searchTerm = null,
          int? model = new int?(),
          int? status = new int?(),
          int? invoiceNumberFrom = new int?(),
          int? invoiceNumberTo = new int?(),
          DateTime? issueDateFrom = new DateTime?(),
          DateTime? issueDateTo = new DateTime?(),
          string companyCnpj = null,
          string targetIssueCode = null,
          int? operationTypeID = new int?(),
          bool? IsExterior = new bool?(),
          bool? IsImported = new bool?(),
          bool? InHomologatin = false)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("installID", this.installAttributes.ClientId);
            dynamicParameters.Add("page", page);
            dynamicParameters.Add("pageSize", pageSize);
            if (!string.IsNullOrEmpty(searchTerm))
                dynamicParameters.Add("SearchTerm", searchTerm);
            if (model.HasValue)
            {
                dynamicParameters.Add("InvoiceModel", model.Value);
            }
            // 999 is a marker value that is never sent as Status. For status 999 this block is
            // skipped. For null the lifted comparison null != 999 is true, but HasValue is false,
            // so nothing is added. For status 2, Status=2 is added.
            if (status != 999)
            {
                if (status.HasValue)
                {
                    dynamicParameters.Add("Status", status.Value);
                }
            }
            // Derives IsImported from status: 999 gives true and any other value gives false.
            // Adding the same name again in DynamicParameters replaces the earlier entry, so an
            // explicit IsImported argument further down overrides this value.
            if (status.HasValue)
                dynamicParameters.Add("IsImported", status.Value == 999);
            if (invoiceNumberFrom.HasValue)
            {
                dynamicParameters.Add("InvoiceNumberFrom", invoiceNumberFrom.Value);
            }
            if (invoiceNumberTo.HasValue)
            {
                dynamicParameters.Add("InvoiceNumberTo", invoiceNumberTo.Value);
            }
            // Only the presence of the date is tested; the full date and time is what gets sent.
            // A value such as 2020-03-01 14:30 is passed unchanged, so any day-boundary handling
            // happens in the procedure.
            if (issueDateFrom.HasValue)
                dynamicParameters.Add("IssueDateFrom", issueDateFrom.Value);
            if (issueDateTo.HasValue)
                dynamicParameters.Add("IssueDateTo", issueDateTo.Value);
            if (!string.IsNullOrEmpty(companyCnpj))
                dynamicParameters.Add("CompanyCnpj", companyCnpj);
            if (!string.IsNullOrEmpty(targetIssueCode))
                dynamicParameters.Add("TargetIssueCode", targetIssueCode);

            if (operationTypeID.HasValue)
            {
                dynamicParameters.Add("OperationTypeID", operationTypeID.Value);
            }

            if (IsExterior.HasValue)
            {
                dynamicParameters.Add("IsExterior", IsExterior.Value);
            }
            // This overrides the IsImported value derived from status whenever a caller passes
            // this argument.
            if (IsImported.HasValue)
            {
                dynamicParameters.Add("IsImported", IsImported.Value);
            }
            if (InHomologatin.HasValue)
            {
                // The argument is spelled InHomologatin, but the parameter is sent as
                // "InHomologation".
                dynamicParameters.Add("InHomologation", InHomologatin.Value);
            }
            // page and pageSize are passed both as arguments and inside the parameter set, and the
            // helper returns the rows together with TotalItems.
            PagedList<InvoicePagedListRecord> pager = Utils.Database.ExecutePagedList<InvoicePagedListRecord>("InvoicePagedList", page, pageSize, dynamicParameters, this.logger);
            List<Invoice> invoiceList = new List<Invoice>();

            invoiceList.AddRange(from s in pager.Items
                                 select new Invoice()
                                 {
                                     // Each record becomes an Invoice. InvoiceModel is reported as
                                     // CFe when InCfe is set, or when the model is NFCe and
                                     // StateCode is 35. For example, an NFCe row with StateCode 35
                                     // becomes CFe, while one with StateCode 33 stays NFCe.
                                     // ClientID fills both PersonInvoiceID and the nested
                                     // PersonInvoice, and a null IsImported or InHomologation
                                     // becomes false.
                                     InvoiceID = s.InvoiceID,
                                     InvoiceNumber = s.InvoiceNumber,
                                     InvoiceSerie = s.InvoiceSerie,
                                     InvoiceModel = s.InCfe || (s.InvoiceModel == (int)InvoiceModelEnum.NFCe && s.StateCode == 35) ? (int)InvoiceModelEnum.CFe : s.InvoiceModel,
                                     OriginID = s.OriginID,
                                     OriginName = s.OriginName,
                                     IssueDate = s.IssueDate,
                                     PersonInvoice = new Models.Person.PersonInvoice { PersonInvoiceID = s.ClientID, OfficialName = s.OfficialName, PersonEntityType = s.ClientPersonType, Cpf = s.Cpf, Cnpj = s.Cnpj },
                                     PersonInvoiceID = s.ClientID,
                                     Total = s.Total,
                                     Issued = s.Issued,
                                     Canceled = s.Canceled,
                                     Denied = s.Denied,
                                     SendStatusID = s.SendStatusID,
                                     OriginKey = s.OriginKey,
                                     ContingencyDate = s.ContingencyDate,
                                     Protocol = s.Protocol,
                                     ProtocolXml = s.ProtocolXml,
                                     ProtocolXmlUrl = s.ProtocolXmlUrl,
                                     CancelProtocol = s.CancelProtocol,
                                     CancelProtocolXml = s.CancelProtocolXml,
                                     CancelProtocolXmlUrl = s.CancelProtocolXmlUrl,
                                     StateCode = s.StateCode,
                                     Danfe = s.Danfe,
                                     IsImported = s.IsImported ?? false,
                                     InHomologation = s.InHomologation ?? false
                                 });

            // The page and pageSize come from the arguments rather than the pager, and TotalItems
            // comes from the procedure result, so the total counts all matches and not only this
            // page.
            return new PagedList<Invoice>(page, pageSize, pager.TotalItems, invoiceList);
        }

    }
}
