/*
 * Runs installation-scoped stored procedures for invoices and their manifest records through
 * Dapper. Each public method fills a DynamicParameters set, always starting with
 * installAttributes.ClientId, then passes the procedure name, parameters and logger to the
 * Database helper. Optional filters and zero or null fields are left out of the set, so the
 * procedure gets no value for them instead of a zero or null. The manifest methods share one
 * InvoiceManifest object: the insert and the existence check write the scalar they get back into
 * its InvoiceManifestID, which the update then uses to pick its row. A private helper also numbers
 * an invoice's items and their child records with matching temporary IDs.
 */
using Dapper;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using RalsaZo.Models.Common;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        #region retornar notas pelo id do pedido
        /// <summary>
        /// Finds the invoices linked to an origin record, such as an order, given the origin type
        /// and key. Both enums are sent as their int values. With no invoiceModel, no model
        /// parameter is added, so any model filtering is left to the procedure.
        /// </summary>
        public List<OrderInvoiceKeysOnly> OrderInvoiceKeysOnlyList(InvoiceOriginEnum origin, long originKey, InvoiceModelEnum? invoiceModel = null)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("installID", installAttributes.ClientId);
            parms.Add("originID", (int)origin);
            parms.Add("originKey", originKey);
            if (invoiceModel.HasValue)
            {
                parms.Add("invoiceModel", (int)invoiceModel.Value);
            }
            return Database.Query<OrderInvoiceKeysOnly>("OrderInvoiceKeysOnlyList", parms, this.logger);
        }
        #endregion;

        #region carrega relatorio
        #region retorna as notas para montar o relatorio
        /// <summary>
        /// Gets the invoices with their XMLs for the report. A missing start or end date is left
        /// out of the parameters rather than sent as null. isCanceled is always sent and defaults
        /// to false.
        /// </summary>
        public List<InvoiceExportWithXmls> InvoiceExportWithXmlsList(DateTime? startDate, DateTime? endDate, bool isCanceled = false)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("Install", installAttributes.ClientId);
            if (startDate.HasValue)
            {
                parms.Add("startDate", startDate);
            }
            if (endDate.HasValue)
            {
                parms.Add("endDate", endDate);
            }
            parms.Add("isCanceled", isCanceled);
            return Database.Query<InvoiceExportWithXmls>("InvoiceExportWithXmlsList", parms, this.logger);
        }
        #endregion;
        #endregion;
        #region retornar status e chave pelo id da nota

        /// <summary>
        /// Reads one row with the invoice's validation status. If the procedure returns no row, the
        /// result is the type's default value.
        /// </summary>
        public InvoiceValidationStatus InvoiceValidationStatusGet(int invoiceID)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("Install", installAttributes.ClientId);
            parms.Add("invoiceID", invoiceID);
            return Database.QuerySingleOrDefault<Models.Fiscal.InvoiceValidationStatus>("InvoiceValidationStatusGet", parms, this.logger);
        }
        #endregion;

        #region Código duplicado de Invoicefacade
        /// <summary>
        /// Numbers each item and its child records with a temporary ID so they can be matched to
        /// each other. Items get 1, 2, 3 in list order. Every tax, batch, weapon and vehicle entry
        /// under an item gets that item's number. Import entries get a separate ID of item number
        /// times 100 plus a running count. For example, the second item's two imports get 201 and
        /// 202, and each addition under an import gets the same ID as that import.
        /// </summary>
        private void UpdateInvoiceTempIDs(Invoice invoice)
        {
            int invoiceTempID = 1; //não usa ZERO porque é o padrão
            int itemImportTempID = (invoiceTempID * 100) + 1; // cada produto pode ter até 99 importações

            foreach (InvoiceItem item in invoice.Items)
            {
                item.TempID = invoiceTempID;

                foreach (var tax in item.InvoiceItemTaxList)
                {
                    tax.TempID = invoiceTempID;

                    // Only service items copy the company activity code onto their taxes. Taxes of
                    // other items keep the activity code they already have.
                    if (item.IsService == 1)
                    {
                        tax.ActivityCode = invoice.CompanyActivityCode;
                    }
                }

                // Batch, weapon, vehicle and import data are optional on an item, so each one is
                // checked for null before numbering. The Additions list under each import is not
                // checked.
                if (item.BacthInfo != null)
                {
                    foreach (var batchInfo in item.BacthInfo)
                    {
                        batchInfo.TempID = invoiceTempID;
                    }
                }

                if (item.WeaponInfo != null)
                {
                    foreach (var weapInfo in item.WeaponInfo)
                    {
                        weapInfo.TempID = invoiceTempID;
                    }
                }

                if (item.VehicleInfo != null)
                {
                    item.VehicleInfo.TempID = invoiceTempID;
                }

                if (item.ItemImport != null)
                {
                    foreach (var itemImport in item.ItemImport)
                    {
                        itemImport.TempID = invoiceTempID;
                        itemImport.ItemImportTempID = itemImportTempID;
                        foreach (var itemImportAdition in itemImport.Additions)
                        {
                            itemImportAdition.ItemImportTempID = itemImportTempID;
                        }

                        itemImportTempID++;
                    }
                }

                invoiceTempID++; // próximo item
                // Resets the import counter to the next item's block, so imports of item 3 start
                // at 301 whatever count item 2 reached.
                itemImportTempID = (invoiceTempID * 100) + 1; // próximo item de importação
            }
        }
        #endregion

        #region Manifesto das notas
        /// <summary>
        /// Saves a new manifest record and then sets its InvoiceManifestID to the scalar the
        /// procedure returns. InvoiceID and CurrentManifestSequence count as unset when they are 0,
        /// and LastManifestDate counts as unset when it is null. Unset values are left out of the
        /// parameters.
        /// </summary>
        public void InvoiceManifestInsert(InvoiceManifest invoiceManifest)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("XmlUrl", invoiceManifest.XmlUrl);
            parms.Add("InvoiceNumber", invoiceManifest.InvoiceNumber);
            parms.Add("InvoiceSerie", invoiceManifest.InvoiceSerie);
            parms.Add("InvoiceValue", invoiceManifest.InvoiceValue);
            parms.Add("Danfe", invoiceManifest.Danfe);
            parms.Add("SupplierName", invoiceManifest.SupplierName);
            parms.Add("IssueDate", invoiceManifest.IssueDate);
            parms.Add("Status", invoiceManifest.Status);
            parms.Add("StateCode", invoiceManifest.StateCode);
            parms.Add("Cnpj", invoiceManifest.Cnpj);
            parms.Add("Protocol", invoiceManifest.Protocol);
            parms.Add("ManifestTypeID", invoiceManifest.ManifestTypeID);
            parms.Add("Justification", invoiceManifest.Justification);
            parms.Add("InvoiceModel", invoiceManifest.InvoiceModel);
            if (invoiceManifest.InvoiceID != 0)
            {
                parms.Add("InvoiceID", invoiceManifest.InvoiceID);
            }
            if (invoiceManifest.CurrentManifestSequence != 0)
            {
                parms.Add("CurrentManifestSequence", invoiceManifest.CurrentManifestSequence);
            }
            if (invoiceManifest.LastManifestDate.HasValue)
            {
                parms.Add("LastManifestDate", invoiceManifest.LastManifestDate);
            }
            var id = Database.ExecuteScalar("InvoiceManifestInsert", parms, this.logger);
            invoiceManifest.InvoiceManifestID = id;
        }

        /// <summary>
        /// Sends the same fields as the insert plus InvoiceManifestID, which selects the row to
        /// change, and applies the same rules for zero and null values. The scalar the procedure
        /// returns is ignored.
        /// </summary>
        public void InvoiceManifestUpdate(InvoiceManifest invoiceManifest)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("InvoiceManifestID", invoiceManifest.InvoiceManifestID);
            parms.Add("XmlUrl", invoiceManifest.XmlUrl);
            parms.Add("InvoiceNumber", invoiceManifest.InvoiceNumber);
            parms.Add("InvoiceSerie", invoiceManifest.InvoiceSerie);
            parms.Add("InvoiceValue", invoiceManifest.InvoiceValue);
            parms.Add("Danfe", invoiceManifest.Danfe);
            parms.Add("SupplierName", invoiceManifest.SupplierName);
            parms.Add("IssueDate", invoiceManifest.IssueDate);
            parms.Add("Status", invoiceManifest.Status);
            parms.Add("StateCode", invoiceManifest.StateCode);
            parms.Add("Cnpj", invoiceManifest.Cnpj);
            parms.Add("Protocol", invoiceManifest.Protocol);
            parms.Add("ManifestTypeID", invoiceManifest.ManifestTypeID);
            parms.Add("Justification", invoiceManifest.Justification);
            parms.Add("InvoiceModel", invoiceManifest.InvoiceModel);
            if (invoiceManifest.InvoiceID != 0)
            {
                parms.Add("InvoiceID", invoiceManifest.InvoiceID);
            }
            if (invoiceManifest.CurrentManifestSequence != 0)
            {
                parms.Add("CurrentManifestSequence", invoiceManifest.CurrentManifestSequence);
            }
            if (invoiceManifest.LastManifestDate.HasValue)
            {
                parms.Add("LastManifestDate", invoiceManifest.LastManifestDate);
            }
            Database.ExecuteScalar("InvoiceManifestUpdate", parms, this.logger);
        }

        /// <summary>
        /// Looks up a manifest by its Danfe alone. The result is written into the object's
        /// InvoiceManifestID and also returned, so a later InvoiceManifestUpdate on the same object
        /// targets the row that was found.
        /// </summary>
        public int InvoiceManifestExists(InvoiceManifest invoiceManifest)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("Danfe", invoiceManifest.Danfe);
            invoiceManifest.InvoiceManifestID = Database.ExecuteScalar("InvoiceManifestExists", parms, this.logger);
            return invoiceManifest.InvoiceManifestID;
        }

        /// <summary>
        /// Passes daysUntil to the procedure and keeps only the first row it returns, or null if it
        /// returns none.
        /// </summary>
        public InvoiceManifest InvoiceManifestGetOldIssued(int daysUntil)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("daysUntil", daysUntil);
            return Database.Query<InvoiceManifest>("InvoiceManifestGetOldIssued", parms, this.logger).FirstOrDefault();
        }

        /// <summary>
        /// The argument is sent as the invoiceManifestID parameter. Only the first row is kept, or
        /// null when there is none.
        /// </summary>
        public InvoiceManifest InvoiceManifestGet(int invoiceID)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("installID", installAttributes.ClientId);
            parms.Add("invoiceManifestID", invoiceID);
            return Database.Query<InvoiceManifest>("InvoiceManifestGet", parms, this.logger).FirstOrDefault();
        }

        /// <summary>
        /// Returns the procedure's scalar for the given Danfe as an int, scoped to the current
        /// installation.
        /// </summary>
        public int InvoiceManifestGetInvoiceIDByDanfe(string danfe)
        {
            DynamicParameters parms = new DynamicParameters();
            parms.Add("InstallID", installAttributes.ClientId);
            parms.Add("Danfe", danfe);
            return Database.ExecuteScalar("InvoiceManifestGetInvoiceIDByDanfe", parms, this.logger);
        }

        #endregion
    }
}
