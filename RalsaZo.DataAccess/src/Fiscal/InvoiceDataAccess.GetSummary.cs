/*
 * Loads one invoice with its parties, addresses, items, catalog data, taxes, payments and control
 * rows from a single stored procedure, then links the flat result sets into an object graph in
 * memory. It also checks whether a matching invoice already exists, and lists invoice files for
 * export. Every query is scoped by the install's client id. Optional filters go to the procedures
 * only when they carry a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using RalsaZo.Common;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Returns null when the procedure yields no invoice row. Otherwise it fills the invoice
        /// from the other result sets by matching ids in memory, so each lookup scans its whole
        /// list.
        /// </summary>
        public Invoice GetSummary(int invoiceID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("invoiceID", invoiceID);

            var result = Database.QueryMultiple<Invoice, PersonInvoice, PersonInvoiceAddress, PersonInvoiceAddress,
                PersonInvoiceAddress, InvoiceItem, InvoiceCarrier, InvoiceControl, PersonInvoiceAddress, CompanyConfiguration, CompanyAddress, 
                Item, ItemGrid, Color, Size, ItemUnit, TransactionNature, TransactionNatureCfop, InvoicePayment, InvoiceItemTax, 
                InvoiceDuplicate, InvoiceItemBatchInfo, InvoiceItemWeaponInfo, InvoiceItemImport, InvoiceItemImportAddition>("InvoiceGet", parameters, logger, 180);

            // The stored procedure returns 25 result sets in this fixed order; the generic
            // arguments above must stay aligned with it. If no invoice row comes back, null is
            // returned.
            var invoice = result.Result1.FirstOrDefault();
            if (invoice == null)
                return null;
            // A TargetIssueCode of "2" sets IsComplementary and "3" sets IsAdjust. Any other code
            // leaves both false.
            invoice.IsComplementary = invoice.TargetIssueCode == "2";
            invoice.IsAdjust = invoice.TargetIssueCode == "3";

            invoice.PersonInvoice = result.Result2.FirstOrDefault();
            invoice.BillingAddress = result.Result3.FirstOrDefault();
            invoice.PickupAddress = result.Result4.FirstOrDefault();
            invoice.DeliveryAddress = result.Result5.FirstOrDefault();
            invoice.Items = result.Result6;
            invoice.InvoiceCarrier = result.Result7.FirstOrDefault();
            invoice.InvoiceControl = result.Result8;
            // The first control row with status 58 supplies XmlUrl, but only when the invoice has
            // none of its own and that row's URL is non-empty.
            var invoiceControlXml = invoice.InvoiceControl
                            .Where(x => x.SendStatusID == 58)
                            .FirstOrDefault();
            if (string.IsNullOrEmpty(invoice.XmlUrl) && invoiceControlXml != null 
                                                    && !string.IsNullOrEmpty(invoiceControlXml.XmlUrl))
            {
                invoice.XmlUrl = invoiceControlXml.XmlUrl;
            }

            // Unlike XmlUrl, ProtocolXmlUrl is replaced by the last status-61 row's URL whenever
            // that URL is non-empty, even if the invoice already has one.
            var invoiceProtocolXml = invoice.InvoiceControl.Where(x => x.SendStatusID == 61).LastOrDefault();
            if (invoiceProtocolXml != null && !string.IsNullOrEmpty(invoiceProtocolXml.XmlUrl))
            {
                if (invoice.ProtocolXmlUrl != invoiceProtocolXml.XmlUrl)
                    invoice.ProtocolXmlUrl = invoiceProtocolXml.XmlUrl;
            }

            var addresses = result.Result9;
            // Without a PersonInvoice row, the address list from result set 9 is dropped.
            if (invoice.PersonInvoice != null)
            {
                invoice.PersonInvoice.PersonInvoiceAddressList = addresses;
            }

            invoice.Company = result.Result10.FirstOrDefault();

            // Pads the company CNPJ with leading zeros to 14 characters, so "1234567000189" (13
            // characters) becomes "01234567000189". Company and its Cnpj are read without a null
            // check.
            if (invoice.Company.Cnpj.Length < 14)
                invoice.Company.Cnpj = invoice.Company.Cnpj.PadLeft(14, '0');

            invoice.CompanyFatAddress = result.Result11.FirstOrDefault();

            var items = result.Result12;
            var itemGrids = result.Result13;
            var colors = result.Result14;
            var sizes = result.Result15;
            var itemUnits = result.Result16;
            invoice.TransactionNature = result.Result17.FirstOrDefault();
            var transactionNatureCfops = result.Result18;
            if (invoice.TransactionNature != null)
            {
                invoice.TransactionNature.CfopList = transactionNatureCfops;
            }

            invoice.Payments = result.Result19;
            var invoiceItemTaxes = result.Result20;
            invoice.Duplicates = result.Result21;

            var batchs = result.Result22;
            var weapons = result.Result23;
            var itemImports = result.Result24;
            var itemImportAdditions = result.Result25;

            // Colors and sizes are attached to grid rows here, before the item loop below picks
            // grid rows, so each picked grid already carries them.
            foreach (var ig in itemGrids)
            {
                ig.Color = colors.Where(x => x.ColorID == ig.ColorID).FirstOrDefault();
                ig.Size = sizes.Where(x => x.SizeID == ig.SizeID).FirstOrDefault();
            }

            foreach (var it in items)
            {
                it.ItemUnit = itemUnits.Where(x => x.ItemUnitID == it.ItemUnitID).FirstOrDefault();
            }

            // Warnings are computed only while no control row has status 61 or 62. Once either
            // exists, HasWarnings stays false for every item.
            var toReCalc = invoice.InvoiceControl.FirstOrDefault(x => x.SendStatusID == 61) == null &&
                invoice.InvoiceControl.FirstOrDefault(x => x.SendStatusID == 62) == null;

            // Additions are attached to import rows before the item loop, so the ItemImport lists
            // built there already hold their additions.
            foreach (var ii in itemImports)
            {
                ii.Additions = itemImportAdditions.Where(x => x.InvoiceItemImportID == ii.InvoiceItemImportID).ToList();
            }

            foreach (var invIt in invoice.Items)
            {
                // Matches on ItemID first; only when no row has that ID does a BarCode equal to a
                // non-empty GTIN select the catalog row.
                invIt.Item = items.Where(x => x.ItemID == invIt.ItemID).FirstOrDefault() ??
                             items.Where(x => !string.IsNullOrEmpty(invIt.GTIN) &&
                                             x.BarCode == invIt.GTIN).FirstOrDefault();
                // The unit is looked up by the invoice item's own ItemUnitID, not the catalog
                // item's.
                invIt.ItemUnit = itemUnits.Where(x => x.ItemUnitID == invIt.ItemUnitID).FirstOrDefault();
                // The grid must match both ids, using the invoice item's ItemID. So an item found
                // only by GTIN gets a grid only if its ItemID also matches.
                invIt.ItemGrid = itemGrids.Where(x => x.ItemGridID == invIt.ItemGridID &&
                                                      x.ItemID == invIt.ItemID).FirstOrDefault();
                invIt.InvoiceItemTaxList = invoiceItemTaxes.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
                // Flags a mismatch between grid use and the catalog item. ItemGridID 0 with an
                // InGrid item warns. ItemGridID 7 warns when the item is not InGrid or no catalog
                // item was found.
                invIt.HasWarnings = toReCalc &&
                                        (invIt.ItemGridID == 0 && invIt.Item?.InGrid == true ||
                                        invIt.ItemGridID > 0 && invIt.Item?.InGrid != true);

                invIt.BacthInfo = batchs.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
                invIt.WeaponInfo = weapons.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
                invIt.ItemImport = itemImports.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
            }

            // Each CFOP on the transaction nature gets a TaxCfop built from the first invoice item
            // with the same TaxCfopID. CFOPs that no item uses keep their existing Cfop.
            if (invoice.TransactionNature != null)
            {
                foreach (var tax in invoice.TransactionNature.CfopList)
                {
                    var itemWithCfop = invoice.Items.FirstOrDefault(x => x.TaxCfopID == tax.TaxCfopID);
                    if (itemWithCfop != null)
                        tax.Cfop = new TaxCfop()
                        {
                            TaxCfopID = itemWithCfop.TaxCfopID.Value,
                            Code = itemWithCfop.TaxCfopCode
                        };
                }
            }

            return invoice;
        }

        /// <summary>
        /// Returns the scalar from InvoiceCheckExists for model, number, series and origin.
        /// InHomologation is sent only when it has a value, and NotOnlyIssued is always sent (false
        /// by default).
        /// </summary>
        public int CheckExists(Invoice invoice, bool notOnlyIssued = false)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceModel", invoice.InvoiceModel);
            parameters.Add("InvoiceNumber", invoice.InvoiceNumber);
            parameters.Add("InvoiceSerie", invoice.InvoiceSerie);
            parameters.Add("InvoiceOrigin", invoice.OriginID);

            if (invoice.InHomologation.HasValue)
                parameters.Add("InHomologation", invoice.InHomologation);

            parameters.Add("NotOnlyIssued", notOnlyIssued);

            return Database.ExecuteScalar("InvoiceCheckExists", parameters, logger);
        }

        /// <summary>
        /// Builds the InvoiceFileExport query from the filter. StartDate is always sent, and every
        /// other filter is sent only when set.
        /// </summary>
        public List<InvoiceFileExport> GetXMLsToExport(BackgroundProcessExportXmlRequest invoiceFilter)
        {
            var parameters = new DynamicParameters();

            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("StartDate", invoiceFilter.StartDate);

            if (invoiceFilter.EndDate.HasValue)
                parameters.Add("EndDate", invoiceFilter.EndDate);

            // Type 2 adds Canceled and type 4 adds Full. Any other type adds neither flag.
            if (invoiceFilter.Type == 2)
                parameters.Add("Canceled", true);

            if (invoiceFilter.Type == 4)
                parameters.Add("Full", true);

            if (!string.IsNullOrEmpty(invoiceFilter.CompanyCnpj))
                parameters.Add("CompanyCnpj", invoiceFilter.CompanyCnpj);

            if (invoiceFilter.InvoiceModel.HasValue)
                parameters.Add("InvoiceModel", invoiceFilter.InvoiceModel);

            if (invoiceFilter.Status.HasValue)
                parameters.Add("Status", invoiceFilter.Status);

            if (invoiceFilter.InvoiceNumberTo.HasValue)
                parameters.Add("InvoiceNumberTo", invoiceFilter.InvoiceNumberTo);

            if (invoiceFilter.InvoiceNumberFrom.HasValue)
                parameters.Add("InvoiceNumberFrom", invoiceFilter.InvoiceNumberFrom);

            if (!string.IsNullOrEmpty(invoiceFilter.SearchTerm))
                parameters.Add("SearchTerm", invoiceFilter.SearchTerm);

            if (invoiceFilter.CloseOperationID.HasValue)
                parameters.Add("CloseOperationID", invoiceFilter.CloseOperationID.Value);

            // Only a true IsImported is sent. False and null both leave the parameter out.
            if (invoiceFilter.IsImported.HasValue)
            {
                if (invoiceFilter.IsImported.Value)
                    parameters.Add("IsImported", invoiceFilter.IsImported.Value);
            }

            return Database.Query<InvoiceFileExport>("InvoiceFileExportList", parameters, logger);
        }
    }
}
