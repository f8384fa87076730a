/*
 * Loads one invoice with everything hung off it from a single multi-result stored procedure call,
 * then stitches the separate result sets into an object graph. Get reads the first result as the
 * invoice root and attaches parties, addresses, items, carrier data, payments, duplicates and
 * transaction nature from the later results by position. It joins child rows to their parents in
 * memory through matching ID fields. Where the stored results leave gaps, it falls back on other
 * data access classes for company addresses, full company data and catalog item lookup. Order
 * matters: grids, units and fiscal codes are wired onto the catalog rows before invoice items are
 * matched to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Library;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using Dapper;
using RalsaZo.Common;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Models.General;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Tax;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using InvoiceControl = RalsaZo.InvoiceIssuer.Models.Fiscal.InvoiceControl;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Both the install's ClientId and invoiceID are passed to InvoiceGet, and a missing
        /// invoice row ends the method with null before any other result set is touched.
        /// </summary>
        public Invoice Get(int invoiceID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("invoiceID", invoiceID);

            // The type arguments fix the order of the result sets the procedure must return, since
            // each ResultN is read as the Nth type. Adding or reordering a set in the procedure
            // means changing this list and every ResultN index below in step. PersonInvoiceAddress
            // sits at 3, 4, 5, 9 and 43, Item at 12 and 37, and ItemUnit at 16, 38 and 39, so only
            // position tells them apart. The trailing arguments pass the logger and a timeout of
            // 180.
            var queryMultiple = Database.QueryMultiple<Invoice, PersonInvoice, PersonInvoiceAddress, PersonInvoiceAddress, PersonInvoiceAddress,
                InvoiceItem, InvoiceCarrier, InvoiceControl, PersonInvoiceAddress, CompanyConfiguration,
                RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress, Item, ItemGrid, Color, Size,
                ItemUnit, TransactionNature, TransactionNatureCfop, InvoicePayment, InvoiceItemTax,
                InvoiceDuplicate, ItemFiscalCode, InvoiceItemBatchInfo, InvoiceItemWeaponInfo, InvoiceItemImport, 
                InvoiceItemImportAddition, CollectionOrder, InvoiceDangerousItem, InvoiceHandlingInformation, RailwayInvolved, 
                InvoiceContainerDetail, InvoiceInformation, InvoiceFerry, InvoiceSeal, ItemFuelOrigin, 
                ItemComposite, Item, ItemUnit, ItemUnit, InvoiceItemVehicleInfo, 
                RefInvoiceInformation, PersonInvoice, PersonInvoiceAddress, Ncm, TaxItemType>("InvoiceGet", parameters, logger, 180);

            // Result1 holds the invoice row; an unknown invoiceID gives no row and null is returned.
            var currentInvoice = queryMultiple.Result1.FirstOrDefault();
            if (currentInvoice == null)
                return null;

            // TargetIssueCode "2" marks a complementary invoice and "3" an adjusting one; any
            // other value, including null, leaves both flags false.
            currentInvoice.IsComplementary = currentInvoice.TargetIssueCode == "2";
            currentInvoice.IsAdjust = currentInvoice.TargetIssueCode == "3";

            currentInvoice.PersonInvoice = queryMultiple.Result2.FirstOrDefault();

            // Results 3, 4 and 5 become the billing, pickup and delivery addresses purely by
            // position; each is null when its set is empty.
            currentInvoice.BillingAddress = queryMultiple.Result3.FirstOrDefault();
            currentInvoice.PickupAddress = queryMultiple.Result4.FirstOrDefault();
            currentInvoice.DeliveryAddress = queryMultiple.Result5.FirstOrDefault();
            currentInvoice.Items = queryMultiple.Result6;
            currentInvoice.InvoiceCarrier = queryMultiple.Result7.FirstOrDefault();
            currentInvoice.InvoiceControl = queryMultiple.Result8;

            // The invoice row's own XmlUrl is kept if present. Otherwise the first control record
            // with SendStatusID 58 supplies it, provided that record's XmlUrl is not empty; a
            // later record with the same status is not tried.
            var invoiceControlXml = currentInvoice.InvoiceControl.Where(x => x.SendStatusID == 58).FirstOrDefault();
            if (string.IsNullOrEmpty(currentInvoice.XmlUrl) && invoiceControlXml != null && !string.IsNullOrEmpty(invoiceControlXml.XmlUrl))
            {
                currentInvoice.XmlUrl = invoiceControlXml.XmlUrl;
            }

            // Cancelamento
            var invoiceCancelXml = currentInvoice.InvoiceControl.Where(x => x.SendStatusID == 61).LastOrDefault();
            // Here the last record with SendStatusID 61 wins, unlike the first-match rule above,
            // and its non-empty XmlUrl replaces ProtocolXmlUrl even when one was already set.
            if (invoiceCancelXml != null && !string.IsNullOrEmpty(invoiceCancelXml.XmlUrl))
            {
                if (currentInvoice.ProtocolXmlUrl != invoiceCancelXml.XmlUrl)
                {
                    currentInvoice.ProtocolXmlUrl = invoiceCancelXml.XmlUrl;
                }
            }

            // Result 9 serves both as the recipient's full address list and, just below, as the
            // fallback source for billing and delivery addresses.
            var personInvoiceAddress = queryMultiple.Result9;
            if(currentInvoice.PersonInvoice != null)
            {
                currentInvoice.PersonInvoice.PersonInvoiceAddressList = personInvoiceAddress;
            }

            // A billing or delivery row whose AddressID is null is replaced by the first row of
            // result 9, or by an empty PersonInvoiceAddress when that set is empty, so both are
            // non-null once these checks have run.
            if(currentInvoice.BillingAddress.AddressID == null)
            {
                currentInvoice.BillingAddress = queryMultiple.Result9.FirstOrDefault();
                currentInvoice.BillingAddress = currentInvoice.BillingAddress == null ? new PersonInvoiceAddress() : currentInvoice.BillingAddress;
            }
            if (currentInvoice.DeliveryAddress.AddressID == null)
            {
                currentInvoice.DeliveryAddress = queryMultiple.Result9.FirstOrDefault();
                currentInvoice.DeliveryAddress = currentInvoice.DeliveryAddress == null ? new PersonInvoiceAddress() : currentInvoice.DeliveryAddress;
            }

            // When IsGlobalizedCTe and IsMultipleRecipients are both true, the billing address is
            // overwritten field by field with the company's default billing address, taking
            // CompanyAddressID as its ID and AddressTypeID 1. Delivery then points at that same
            // object, so a later change to one shows in the other.
            if (currentInvoice.IsGlobalizedCTe == true && currentInvoice.IsMultipleRecipients == true)
            {
                CompanyDataAccess companyDataAccess = new CompanyDataAccess(installAttributes, logger);
                List<RalsaZo.Models.Person.CompanyAddress> companyAddresList = companyDataAccess.ListAddress();

                RalsaZo.Models.Person.CompanyAddress billingCompanyAddress = companyAddresList.FirstOrDefault(x => x.IsDefaultBillingAddress == true);

                currentInvoice.BillingAddress.PersonInvoiceAddressID = billingCompanyAddress.CompanyAddressID;
                currentInvoice.BillingAddress.Address = billingCompanyAddress.Address;
                currentInvoice.BillingAddress.AddressTypeID = 1;
                currentInvoice.BillingAddress.Number = billingCompanyAddress.Number;
                currentInvoice.BillingAddress.Complement = billingCompanyAddress.Complement;
                currentInvoice.BillingAddress.District = billingCompanyAddress.District;
                currentInvoice.BillingAddress.City = billingCompanyAddress.City;
                currentInvoice.BillingAddress.State = billingCompanyAddress.State;
                currentInvoice.BillingAddress.Zipcode = billingCompanyAddress.Zipcode;
                currentInvoice.BillingAddress.CityIbgeCode = billingCompanyAddress.CityIbgeCode;
                currentInvoice.BillingAddress.CountryBacenCode = billingCompanyAddress.CountryBacenCode;
                currentInvoice.BillingAddress.Country = billingCompanyAddress.Country;
                currentInvoice.DeliveryAddress = currentInvoice.BillingAddress;
            }

            currentInvoice.Company = queryMultiple.Result10.FirstOrDefault();

            // Cnpj is left-padded with zeros by length. With 12 or 13 characters it becomes 14,
            // e.g. 1234567890123 becomes 01234567890123. Under 11 it becomes 11, so 9 characters
            // gain two zeros. Exactly 11, or 14 and more, stays unchanged, and padding to 14 never
            // leaves a length the second check would touch.
            if (currentInvoice.Company.Cnpj.Length > 11 && currentInvoice.Company.Cnpj.Length < 14)
                currentInvoice.Company.Cnpj = currentInvoice.Company.Cnpj.PadLeft(14, '0');

            if (currentInvoice.Company.Cnpj.Length < 11)
                currentInvoice.Company.Cnpj = currentInvoice.Company.Cnpj.PadLeft(11, '0');

            currentInvoice.CompanyFatAddress = queryMultiple.Result11.FirstOrDefault();

            // These catalog-side sets stay in locals and are joined onto each invoice item in the
            // loop further down rather than attached to the invoice directly.
            var items = queryMultiple.Result12;
            var grids = queryMultiple.Result13;
            var colors = queryMultiple.Result14;
            var sizes = queryMultiple.Result15;
            var itemUnits = queryMultiple.Result16;
            var itemFuelOrigins = queryMultiple.Result35;

            currentInvoice.TransactionNature = queryMultiple.Result17.FirstOrDefault();
            var tncfops = queryMultiple.Result18;
            // The CFOP rows of result 18 are attached only when a transaction nature row exists,
            // yet tncfops is still read later for DefaultCfopCode.
            if (currentInvoice.TransactionNature != null)
            {
                currentInvoice.TransactionNature.CfopList = tncfops;
            }

            currentInvoice.Payments = queryMultiple.Result19;
            var taxes = queryMultiple.Result20;
            currentInvoice.Duplicates = queryMultiple.Result21;
            var itemFiscalCodes = queryMultiple.Result22;



            var batchs = queryMultiple.Result23;
            var weapons = queryMultiple.Result24;
            var veicles = queryMultiple.Result40;
            var items_import = queryMultiple.Result25;
            var items_importadditions = queryMultiple.Result26;

            currentInvoice.RefInvoiceInformationList = queryMultiple.Result41;

            var ncms = queryMultiple.Result44;
            var itemTaxes = queryMultiple.Result45;

            //Carrier
            if (currentInvoice.InvoiceCarrier != null)
            {
                // Results 27 to 34 belong to the carrier and are read only when a carrier row
                // exists; seals and waterway information stay in locals to be split per container
                // below.
                currentInvoice.InvoiceCarrier.CollectionOrderList = queryMultiple.Result27;
                currentInvoice.InvoiceCarrier.InvoiceDangerousItem = queryMultiple.Result28;
                currentInvoice.InvoiceCarrier.HandlingInformation = queryMultiple.Result29;
                currentInvoice.InvoiceCarrier.RailwayInvolvedList = queryMultiple.Result30;
                currentInvoice.InvoiceCarrier.ContainerDetails = queryMultiple.Result31;
                var waterwayInformations = queryMultiple.Result32;
                currentInvoice.InvoiceCarrier.FerryList = queryMultiple.Result33;
                var invoiceSeals = queryMultiple.Result34;

                // For InvoiceModel 6 the carrier's Crt and CarrierAddress are filled from the full
                // company record only where they are null. If the company has no billing address,
                // an empty CompanyAddress is left in place.
                if (currentInvoice.InvoiceModel == 6)
                {
                    CompanyDataAccess companyDataAccess = new CompanyDataAccess(installAttributes, logger);
                    Company company = companyDataAccess.GetFull();
                    if (currentInvoice.InvoiceCarrier.Crt == null)
                        currentInvoice.InvoiceCarrier.Crt = company.CrtNumber;

                    if (currentInvoice.InvoiceCarrier.CarrierAddress == null)
                    {
                        currentInvoice.InvoiceCarrier.CarrierAddress = new RalsaZo.Models.Person.CompanyAddress();
                        if (company.BillingAddress != null)
                        {
                            currentInvoice.InvoiceCarrier.CarrierAddress = company.BillingAddress;
                        }
                    }
                }

                // Each container gets its seals and two information lists by
                // InvoiceContainerDetailID. Rows with InvoiceInformationTypeID 1 go to
                // NFInformationList and 2 to NFEInformationList; any other type goes to neither.
                currentInvoice.InvoiceCarrier.ContainerDetails.ForEach(x =>
                {
                    x.Seals = invoiceSeals.Where(y => y.InvoiceContainerDetailID == x.InvoiceContainerDetailID).ToList();
                    x.NFInformationList = waterwayInformations.Where(y => y.InvoiceContainerDetailID == x.InvoiceContainerDetailID && y.InvoiceInformationTypeID == 1).ToList();
                    x.NFEInformationList = waterwayInformations.Where(y => y.InvoiceContainerDetailID == x.InvoiceContainerDetailID && y.InvoiceInformationTypeID == 2).ToList();
                });
            }

            // Grids receive their color and size before invoice items are matched, so an ItemGrid
            // attached later already carries them; an ID with no match leaves null.
            foreach (var ig in grids)
            {
                ig.Color = colors.Where(x => x.ColorID == ig.ColorID).FirstOrDefault();
                ig.Size = sizes.Where(x => x.SizeID == ig.SizeID).FirstOrDefault();
            }

            // Each catalog item row keeps only the first unit and fiscal code with a matching ID;
            // any further matches are ignored.
            foreach (var it in items)
            {
                it.ItemUnit = itemUnits.Where(x => x.ItemUnitID == it.ItemUnitID).FirstOrDefault();
                it.ItemFiscalCode = itemFiscalCodes.Where(x => x.ItemID == it.ItemID).FirstOrDefault();
            }

            // An invoice counts as active when no control record has SendStatusID 61 or 62; the
            // flag only gates the grid warnings in the item loop.
            bool isActiveInvoice = currentInvoice.InvoiceControl.FirstOrDefault(x => x.SendStatusID == 61) == null;
            if (isActiveInvoice)
            {
                isActiveInvoice = currentInvoice.InvoiceControl.FirstOrDefault(x => x.SendStatusID == 62) == null;
            }

            // Additions are grouped under their import rows before those rows are handed to items,
            // so each item's ItemImport list arrives complete.
            foreach (var ii in items_import)
            {
                ii.Additions = items_importadditions.Where(x => x.InvoiceItemImportID == ii.InvoiceItemImportID).ToList();
            }

            var compositesAll = queryMultiple.Result36;
            List<Item> compositeItems = queryMultiple.Result37;
            List<ItemUnit> compositeUnits = queryMultiple.Result38;
            List<ItemUnit> compositeOriginalUnits = queryMultiple.Result39;

            

            foreach (var invIt in currentInvoice.Items)
            {
                // An invoice item matches a catalog item by ItemID first; only when no row has
                // that ID does a barcode equal to its GTIN select the catalog item.
                invIt.Item = items.Where(x => x.ItemID == invIt.ItemID).FirstOrDefault() ?? items.Where(x => invIt.GTIN != null && x.BarCode == invIt.GTIN).FirstOrDefault();

                // With no catalog match, Autocomplete is searched by GTIN, or by Name when GTIN is
                // null, and its first hit becomes the item.
                if (invIt.Item == null)
                {
                    var itemDataAccess = new ItemDataAccess(installAttributes, logger);
                    var itemParam = invIt.GTIN != null ? invIt.GTIN : invIt.Name;
                    List<Item> itemFind = itemDataAccess.Autocomplete(itemParam, ItemAutocompleteOriginEnum.Invoice, false, null);

                    if (itemFind == null || itemFind.Count <= 0)
                    {
                        // For InvoiceModel 6 an empty search result is filled with the catalog
                        // item found by a fixed barcode.
                        if(currentInvoice.InvoiceModel == 6)
                        {
                            Item fuelItem = new ItemDataAccess(installAttributes, logger).GetByBarcode("8888888888888");
                            itemFind.Add(fuelItem);
                        }
                    }
                    

                    
                    // An item still unmatched is skipped, so its Item stays null and none of the
                    // joins below, including units, grids and taxes, are set on it.
                    if (itemFind == null || itemFind.Count <= 0)
                    {
                        continue;
                    }

                    invIt.Item = itemFind.FirstOrDefault();
                }

                // Composite rows are chosen where ItemCompositeID equals the invoice item's
                // ItemID. Each composite gets its unit from result 38 and its component item from
                // result 37, and that item's own unit comes from result 39.
                invIt.Item.ItemCompositeList = compositesAll.Where(x => x.ItemCompositeID == invIt.ItemID)?.ToList();
                if (invIt.Item.ItemCompositeList != null)
                {
                    invIt.Item.ItemCompositeList.ForEach(itc =>
                    {
                        itc.ItemUnit = compositeUnits.Where(x => x.ItemUnitID == itc.ItemUnitID).FirstOrDefault();
                        itc.Item = compositeItems.Where(x => x.ItemID == itc.ItemID).FirstOrDefault();
                        itc.Item.ItemUnit = compositeOriginalUnits.Where(x => x.ItemUnitID == itc.Item.ItemUnitID).FirstOrDefault();
                    });
                }

                // NcmID and NcmName are rewritten from the matched Ncm row, so an NcmID with no
                // row in result 44 becomes null. When result 44 is empty the item keeps its values
                // untouched.
                if (ncms != null && ncms.Any())
                {
                    invIt.Item.Ncm = ncms.Where(x => x.NcmID == invIt.Item.NcmID).FirstOrDefault();
                    invIt.Item.NcmID = invIt.Item.Ncm?.NcmID;
                    invIt.Item.NcmName = invIt.Item.Ncm?.Name;
                }

                // This lookup into result 45 runs only when result 20 has rows; an unmatched
                // TaxItemTypeID is then cleared to null.
                if (taxes != null && taxes.Any())
                {
                    invIt.Item.TaxItemType = itemTaxes.Where(x => x.TaxItemTypeID == invIt.Item.TaxItemTypeID).FirstOrDefault();
                    invIt.Item.TaxItemTypeID = invIt.Item.TaxItemType?.TaxItemTypeID;
                }

                invIt.ItemUnit = itemUnits.Where(x => x.ItemUnitID == invIt.ItemUnitID).FirstOrDefault();
                // The grid must match both ItemGridID and ItemID, so a grid ID shared across items
                // picks the row for this item.
                invIt.ItemGrid = grids.Where(x => x.ItemGridID == invIt.ItemGridID && x.ItemID == invIt.ItemID).FirstOrDefault();

                invIt.InvoiceItemTaxList = taxes.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
                // A warning is raised only on an active invoice whose grid choice disagrees with
                // the catalog item. For example, ItemGridID 0 with InGrid true gives true, and
                // ItemGridID 5 with InGrid false gives true. ItemGridID 0 with InGrid false gives
                // false, and a null Item counts as InGrid false.
                invIt.HasWarnings = isActiveInvoice && (invIt.ItemGridID == 0 && (invIt.Item?.InGrid ?? false) || (invIt.ItemGridID > 0 && !(invIt.Item?.InGrid ?? false)));


                // Batch, weapon and import rows are grouped per InvoiceItemID, while vehicle info
                // keeps only the first matching row.
                invIt.BacthInfo = batchs.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
                invIt.WeaponInfo = weapons.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();
                invIt.VehicleInfo = veicles.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).FirstOrDefault();
                invIt.ItemImport = items_import.Where(x => x.InvoiceItemID == invIt.InvoiceItemID).ToList();

                // Fuel origins join on the catalog ItemID, not InvoiceItemID, so two invoice lines
                // for the same item receive the same rows.
                invIt.ItemFuelOrigins = itemFuelOrigins.Where(x => x.ItemID == invIt.ItemID).ToList();
            }

            if (currentInvoice.TransactionNature != null)
            {
                // Each CFOP row of the transaction nature gets a TaxCfop built from the first
                // invoice item with the same TaxCfopID; rows that no item uses keep their Cfop as
                // loaded.
                foreach (var tax in currentInvoice.TransactionNature.CfopList)
                {
                    var item = currentInvoice.Items.FirstOrDefault(x => x.TaxCfopID == tax.TaxCfopID);
                    if (item != null)
                    {
                        tax.Cfop = new TaxCfop();
                        tax.Cfop.TaxCfopID = item.TaxCfopID.Value;
                        tax.Cfop.Code = item.TaxCfopCode;
                    }
                }
            }

            if (currentInvoice.InvoiceModel == 6)
            {
                // For InvoiceModel 6 the default CFOP code is looked up in result 18 even when no
                // transaction nature row was found; no match gives null.
                currentInvoice.DefaultCfopCode = tncfops.FirstOrDefault(x => x.TaxCfopID == currentInvoice.DefaultCfopID)?.TaxCfopCode;
            }

            // Results 42 and 43 repeat the recipient pattern for the consignor: the party row, its
            // address list, and its first address or an empty one, so ConsignorAddress is never
            // null on return.
            currentInvoice.ConsignorInvoice = queryMultiple.Result42.FirstOrDefault();

            var consignorInvoiceAddress = queryMultiple.Result43;
            if (currentInvoice.ConsignorInvoice != null)
            {
                currentInvoice.ConsignorInvoice.PersonInvoiceAddressList = consignorInvoiceAddress;
            }

            currentInvoice.ConsignorAddress = queryMultiple.Result43.FirstOrDefault();
            currentInvoice.ConsignorAddress = currentInvoice.ConsignorAddress == null ? new PersonInvoiceAddress() : currentInvoice.ConsignorAddress;

            return currentInvoice;
        }
    }
}
