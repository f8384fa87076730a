/*
 * Turns one row of a spreadsheet-style import into a sales invoice, and turns CT-e rows from a
 * DataSet into a transport invoice. The import path rejects a row already imported, then finds or
 * saves the measurement unit, finds or saves the catalog item, and builds a one-item invoice whose
 * person, transaction nature, default CFOP and company data are filled in that order. The CT-e
 * path reads one header row by column name and attaches carrier sub-lists taken from the sibling
 * tables Rodo, Aereo, Dangerous, Rail, Ferry and Allowed. Child rows are joined to the header by
 * equal Danfe text. Both paths finish with FillCompanyData.
 */
using RalsaZo.Business.Catalog;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Person;
using RalsaZo.Business.Tax;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Library.TEF;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ZXing;
using ZXing.QrCode;
using NPOI.HSSF.Record.PivotTable;
using RalsaZo.Library.Exceptions;
using RalsaZo.Extensions;
using RalsaZo.Models.Common;
using Dapper;
using Newtonsoft.Json.Bson;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceBusiness
    {
        /// <summary>
        /// Builds an invoice from one import row and writes catalog and tax records as it goes: a
        /// new unit, a new or updated item, and possibly a new CFOP link to the transaction nature.
        /// A positive personInvoiceID pins the invoice to that existing person record. The call
        /// saves these records before the invoice is returned, so a maintainer should expect them
        /// to stay in the database even if the invoice itself is later discarded.
        /// </summary>
        internal Invoice DataRowToInvoice(DataRow row, ICompanyInvoice company, int? personInvoiceID = null)
        {
            // Serie, number and model are read first because they form the key used by the
            // duplicate check below and are copied again into the final invoice.
            string serie = EmissorBrabedorImportFileColumn.InvoiceSerie.GetDataRowValue(row);
            long? numero = EmissorBrabedorImportFileColumn.InvoiceNumber.GetDataRowValue(row);
            int modelo = EmissorBrabedorImportFileColumn.InvoiceModel.GetDataRowValue(row);

            // This object serves only as the lookup key for CheckExists; it is replaced by a fully
            // populated invoice further down.
            var invoice = new Invoice
            {
                InvoiceSerie = serie,
                InvoiceNumber = numero,
                InvoiceModel = modelo,
                OriginID = (int)FiscalInvoiceInOut.BackSales
            };

            // Any positive count means an invoice with the same serie, number, model and
            // back-sales origin is already stored, so the row is refused before anything is saved.
            if (CheckExists(invoice) > 0)
                throw new InvalidOperationException(_MSG_already_imported);

            // The unit column text is matched against stored unit names.
            ItemUnit itemUnit = new RalsaZo.Business.Catalog.ItemUnitBusiness(installAttributes, logger)
                .GetByName(EmissorBrabedorImportFileColumn.UnitType.GetDataRowValue(row));

            // An unknown unit is created rather than rejected, so new unit texts in the file add
            // rows to the unit catalog.
            if (itemUnit == null)
            {
                // ItemUnitID 0 and IsPreDefined false mark it as a user unit to be inserted; Save
                // returns the stored unit, whose ID is used for the item and the invoice line.
                itemUnit = new ItemUnit();
                itemUnit.ItemUnitID = 0;
                // Code and Name both get the raw column text, so a later row with the same text is
                // found by GetByName instead of creating a duplicate unit.
                itemUnit.Code = itemUnit.Name = EmissorBrabedorImportFileColumn.UnitType.GetDataRowValue(row);
                itemUnit.IsPreDefined = false;

                itemUnit = new RalsaZo.Business.Catalog.ItemUnitBusiness(installAttributes, logger).Save(itemUnit);
            }

            // produto
            string itemCode = EmissorBrabedorImportFileColumn.ProductCode.GetDataRowValue(row);
            // The NCM code is kept as read; it is used both to look up the NCM record and, as
            // text, on the invoice line.
            string itemNcm = EmissorBrabedorImportFileColumn.NCM.GetDataRowValue(row);
            // The product name is one of the two keys for the fallback item search below and
            // becomes both the catalog item name and the line name.
            string itemName = EmissorBrabedorImportFileColumn.ProductName.GetDataRowValue(row);
            // Quantity and unit price use InvariantCulture, so the file must use a dot as decimal
            // separator: "2.5" parses to 2.5, while "2,5" makes Double.Parse throw. An empty cell
            // is read as "0".
            string itemAmount = EmissorBrabedorImportFileColumn.Quantity.GetDataRowValue(row);
            // item_amount becomes the line Amount; it is not used in any computation here.
            double item_amount = Double.Parse((String.IsNullOrEmpty(itemAmount) ? "0" : itemAmount), CultureInfo.InvariantCulture);
            // The unit price feeds both the catalog SaleValue and the line Value.
            string unitPrice = EmissorBrabedorImportFileColumn.UnitPrice.GetDataRowValue(row);
            // Same rule as quantity: empty gives 0, otherwise dot-decimal text is required.
            double unitPriceValue = Double.Parse((String.IsNullOrEmpty(unitPrice) ? "0" : unitPrice), CultureInfo.InvariantCulture);

            // The line starts with an empty Item so both IDs can be set in one chained assignment;
            // the Item is later replaced by the saved catalog item.
            InvoiceItem nfcItem = new InvoiceItem
            {
                Item = new Item()
            };
            // The product code is tried as a barcode first; a null result becomes 0, meaning not
            // found.
            nfcItem.ItemID = nfcItem.Item.ItemID = new DataAccess.Catalog.ItemDataAccess(installAttributes, logger).GetItemIDByBarcode(itemCode, itemCode) ?? 0;

            // When no barcode match exists, the whole item export is scanned in memory and the
            // first item whose name equals the product name or whose internal code equals the
            // product code is taken.
            if (nfcItem.ItemID <= 0)
            {
                // tenta encontrar o produto pelo nome ou pelo código interno
                var item = (new DataAccess.Catalog.ItemDataAccess(installAttributes, logger)
                    .Export(null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null))
                    .FirstOrDefault(x => x.Name == itemName || x.InternalCode == itemCode);
                // Only a match with a nonzero ID is accepted, so the line keeps ID 0 and is
                // treated as new otherwise.
                if (item != null && item.ItemID != 0)
                    nfcItem.Item.ItemID = nfcItem.ItemID = item.ItemID;
            }

            // The NCM lookup takes a list of codes; a one-element list is built and the result is
            // filtered again by exact code.
            List<string> ncmList = new List<string>();
            ncmList.Add(itemNcm);
            // When no NCM record matches, the item is saved with a null NcmID while the line still
            // carries the raw NCM text.
            Models.Tax.Ncm ncm = new NcmBusiness(installAttributes, logger).ListByCodeList(ncmList).FirstOrDefault(x => x.NcmCode == itemNcm);

            // The catalog item gets fixed defaults: zero cost, sale value from the file's unit
            // price, tax item type 1, item type 1, active, fiscal, not weighed. ItemID is 0 for a
            // new item or the matched ID for an update.
            var itemToAdd = new RalsaZo.Models.Catalog.Item()
            {
                ItemID = nfcItem.ItemID,
                Name = itemName,
                Cost = 0,
                SaleValue = (decimal)unitPriceValue,
                TaxItemTypeID = 1,
                ItemUnitID = (itemUnit != null ? itemUnit.ItemUnitID : 1),
                ItemTypeID = 1,
                InNf = true,
                IsActive = true,
                InBalance = false,
                NcmID = ncm == null ? null : ncm.NcmID
            };

            // itemSave is simply another name for itemToAdd; the barcode and internal-code steps
            // below work on the item that is then saved.
            var itemSave = itemToAdd;

            // One ItemBusiness instance serves the barcode generation, the lookups and the save.
            var itemBusiness = new ItemBusiness(installAttributes, logger);

            // The file's product code is always stored as the internal code, which the
            // name-or-code search above can later match.
            itemSave.InternalCode = itemCode;
            // The item built above sets no barcode, so the branch mainly serves to give new items
            // a system barcode; an already matched item keeps whatever barcode it has in storage
            // (restored below).
            if (String.IsNullOrEmpty(itemSave.BarCode) || !RalsaZo.Utils.Application.IsValidGtin(itemSave.BarCode))
            {
                //No caso do XML do Brabedor n tem código de barras, então temos que gerar o nosso que nem código de barras de verdade
                if (nfcItem.ItemID <= 0)
                    itemSave.BarCode = string.Format("2{0}", itemBusiness.GetNewSystemBarcode().FormatLength(12));
            }

            // For a new item the generated barcode is looked up again; if it already belongs to an
            // item, that ID is reused so Save updates it instead of inserting a second item.
            if (nfcItem.ItemID <= 0)
            {
                // A null lookup result becomes 0, leaving the item to be inserted by Save.
                nfcItem.ItemID = nfcItem.Item.ItemID = itemBusiness.GetItemIDByBarcode(itemSave.BarCode) ?? 0; //Aqui reobtem de acordo com o c-barras gerado pela integração
            }
            else
            {
                // For an existing item the stored record is read so the empty barcode on itemSave
                // can be filled from it.
                Models.Catalog.Item itm = itemBusiness.Get(nfcItem.ItemID);
                itemSave.InternalCode = string.IsNullOrEmpty(itm.InternalCode) ? itm.InternalCode : itemSave.InternalCode;
                // Keeps the stored barcode unless one was set above, so an update does not blank
                // the item's barcode.
                itemSave.BarCode = string.IsNullOrEmpty(itemSave.BarCode) ? itm.BarCode : itemSave.BarCode;
            }

            // Save returns the persisted item, and its ID replaces whatever the line held, so new
            // items get their database ID here.
            nfcItem.Item = itemBusiness.Save(itemSave);
            nfcItem.ItemID = nfcItem.Item.ItemID;

            // The line keeps the file's name, NCM text, quantity and unit price even when the
            // catalog item already existed with other values.
            nfcItem.Name = itemName;
            nfcItem.NcmCode = itemNcm;
            nfcItem.Amount = item_amount;
            nfcItem.Value = unitPriceValue;
            // The tax list starts empty; no tax data is read from the import row.
            nfcItem.InvoiceItemTaxList = new List<InvoiceItemTax>();
            nfcItem.ItemUnit = itemUnit;
            // The line references the unit found or created above, never the fallback 1 used in
            // the item.
            nfcItem.ItemUnitID = itemUnit.ItemUnitID;

            // The file's total price is taken as given, not computed from quantity times unit
            // price.
            string total = EmissorBrabedorImportFileColumn.TotalPrice.GetDataRowValue(row);
            // Empty text becomes 0; otherwise dot-decimal text is required, as for quantity.
            nfcItem.Total = Double.Parse((String.IsNullOrEmpty(total) ? "0" : total), CultureInfo.InvariantCulture);

            // The issue date text is split by fixed positions: characters 0–1 are the day, 3–4 the
            // month and 6–9 the year; characters 2 and 5 are separators and are not checked.
            string emissao = EmissorBrabedorImportFileColumn.IssueDate.GetDataRowValue(row);

            // A shorter string makes Substring throw, and non-digit characters make int.Parse
            // throw, so a malformed date stops the import of the row.
            int emissaoDia = int.Parse(emissao.Substring(0, 2));
            int emissaoMes = int.Parse(emissao.Substring(3, 2));
            int emissaoAno = int.Parse(emissao.Substring(6, 4));
            // new DateTime throws for impossible combinations such as month 13 or day 31 in a
            // 30-day month.
            DateTime emissaoData = new DateTime(emissaoAno, emissaoMes, emissaoDia);
            // The final invoice holds exactly one line, so its Total equals the line total parsed
            // from the same column. OperationTypeID starts as Saida and is set again from the file
            // further down.
            invoice = new Invoice
            {
                Total = Double.Parse((String.IsNullOrEmpty(total) ? "0" : total), CultureInfo.InvariantCulture),
                OriginID = (int)FiscalInvoiceInOut.BackSales,
                InvoiceSerie = serie,
                InvoiceNumber = numero,
                InvoiceModel = modelo,
                OperationTypeID = (int)OperationTypeEnum.Saida,
                IssueDate = emissaoData,
                OriginName = EmissorBrabedorImportFileColumn.OriginName.GetDataRowValue(row),
                BillingAddress = new PersonInvoiceAddress
                {
                    Address = EmissorBrabedorImportFileColumn.Street.GetDataRowValue(row),
                    Number = EmissorBrabedorImportFileColumn.StreetNumber.GetDataRowValue(row),
                    Complement = EmissorBrabedorImportFileColumn.Street.GetDataRowValue(row),
                    District = EmissorBrabedorImportFileColumn.Complement.GetDataRowValue(row),
                    Country = EmissorBrabedorImportFileColumn.Country.GetDataRowValue(row),
                    Zipcode = EmissorBrabedorImportFileColumn.Zipcode.GetDataRowValue(row),
                    State = EmissorBrabedorImportFileColumn.State.GetDataRowValue(row),
                    City = EmissorBrabedorImportFileColumn.City.GetDataRowValue(row),
                },
                PersonInvoice = new PersonInvoice
                {
                    OfficialName = EmissorBrabedorImportFileColumn.OriginName.GetDataRowValue(row),
                    Cnpj = EmissorBrabedorImportFileColumn.DeliveryCnpjCpf.GetDataRowValue(row).RemoveSpecialCharacters().Length > 11 ? EmissorBrabedorImportFileColumn.DeliveryCnpjCpf.GetDataRowValue(row).RemoveSpecialCharacters() : null,
                    Cpf = EmissorBrabedorImportFileColumn.DeliveryCnpjCpf.GetDataRowValue(row).RemoveSpecialCharacters().Length < 14 ? EmissorBrabedorImportFileColumn.DeliveryCnpjCpf.GetDataRowValue(row).RemoveSpecialCharacters() : null,
                    Ie = EmissorBrabedorImportFileColumn.IE.GetDataRowValue(row),
                    PersonInvoiceAddressList = new List<PersonInvoiceAddress>()
                    {
                        new PersonInvoiceAddress
                        {
                            // The person also receives a one-element address list with type 1,
                            // filled from the same columns as the billing address.
                            Address = EmissorBrabedorImportFileColumn.Street.GetDataRowValue(row),
                            Number = EmissorBrabedorImportFileColumn.StreetNumber.GetDataRowValue(row),
                            Complement = EmissorBrabedorImportFileColumn.Street.GetDataRowValue(row),
                            District = EmissorBrabedorImportFileColumn.Complement.GetDataRowValue(row),
                            Country = EmissorBrabedorImportFileColumn.Country.GetDataRowValue(row),
                            Zipcode = EmissorBrabedorImportFileColumn.Zipcode.GetDataRowValue(row),
                            State = EmissorBrabedorImportFileColumn.State.GetDataRowValue(row),
                            City = EmissorBrabedorImportFileColumn.City.GetDataRowValue(row),
                            AddressTypeID = 1
                        }
                    },
                    IsClient = true,
                },
                DefaultCfopCode = EmissorBrabedorImportFileColumn.CFOP.GetDataRowValue(row),
                Items = new List<InvoiceItem>()
                {
                    nfcItem
                },
                InvoiceCarrier = new InvoiceCarrier
                {
                    CnpjCpf = StringTools.GetNumericCharacters(EmissorBrabedorImportFileColumn.DeliveryCnpjCpf.GetDataRowValue(row)),
                    Ie = EmissorBrabedorImportFileColumn.IE.GetDataRowValue(row),
                    Zipcode = EmissorBrabedorImportFileColumn.Zipcode.GetDataRowValue(row)
                },
                CompanyFatAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress() // criando preenchimento vazio, a procedure possui fallback para isso
                {
                    StreetName = string.Empty, // isso
                    StreetNumber = string.Empty, // e isso são importantes para a validação de endereço do emitente
                    City = string.Empty, // isso
                    Quarter = string.Empty, // isso
                    StateUF = string.Empty, // e isso
                    Country = string.Empty // e isso
                }
            };
            // Everything from here depends on lookups in other services; FillCompanyData runs last
            // in this block, after the person and transaction nature are set.
            try
            {
                // The contributor text must match exactly: "Contribuinte Isento de Inscrição"
                // gives 2, "Contribuinte" gives 1, and anything else, including empty, gives 3.
                if (EmissorBrabedorImportFileColumn.IcmsContributorType.GetDataRowValue(row) == "Contribuinte Isento de Inscrição")
                    invoice.PersonInvoice.IcmsContributorTypeID = 2;
                else if (EmissorBrabedorImportFileColumn.IcmsContributorType.GetDataRowValue(row) == "Contribuinte")
                    invoice.PersonInvoice.IcmsContributorTypeID = 1;
                else
                    invoice.PersonInvoice.IcmsContributorTypeID = 3;

                // Only a positive ID is applied, to both the invoice and its person; null or 0
                // leaves the person to be resolved by buildPersonInvoice.
                if (personInvoiceID != null && personInvoiceID > 0)
                {
                    invoice.PersonInvoiceID = invoice.PersonInvoice.PersonInvoiceID = personInvoiceID ?? 0;
                }
                // The person must be built before the transaction nature, and the transaction
                // nature must be built before the CFOP check, which reads
                // invoice.TransactionNature and its CfopList.
                buildPersonInvoice(invoice);
                buildInvoiceTransactionNature(invoice);

                // verificando se o cfop padrão do XML diferente do cfop padrão da natureza atual
                if (!string.IsNullOrEmpty(invoice.DefaultCfopCode))
                {
                    // The file's CFOP code is looked for first among the CFOPs already linked to
                    // the invoice's transaction nature.
                    TransactionNatureCfop cfopToSave = invoice.TransactionNature.CfopList.FirstOrDefault(x => x.Cfop.Code == invoice.DefaultCfopCode);
                    // If it is not linked, every registered CFOP is listed and searched by code; a
                    // code that is not registered at all leaves DefaultCfopID unset.
                    if (cfopToSave == null) // caso não esteja na lista (para a natureza principal), verificar se está cadastrado e inserir vínculo
                    {
                        // The list call uses null filters with false as the last argument, and the
                        // match by code is done in memory.
                        TaxCfop taxCfop = new TaxCfopBusiness(installAttributes, logger).List(null, null, null, false)
                            .FirstOrDefault(x => x.Code == invoice.DefaultCfopCode);
                        if (taxCfop != null)
                        {
                            // A registered CFOP is linked to the current transaction nature as a
                            // non-main CFOP for this install, so later imports with the same code
                            // find it in CfopList.
                            RalsaZo.Models.Tax.TransactionNatureCfop transactionNatureCfopToSave = new RalsaZo.Models.Tax.TransactionNatureCfop
                            {
                                TaxCfopID = taxCfop.TaxCfopID,
                                TransactionNatureID = invoice.TransactionNature.TransactionNatureID,
                                TransactionNatureName = invoice.TransactionNature.Name,
                                IsMain = false,
                                InstallID = installAttributes.ClientId
                            };
                            // CfopAdd returns the new link's ID, which is stored on the link
                            // object before it is used as the match.
                            transactionNatureCfopToSave.TransactionNatureCfopID = new DataAccess.Tax.TransactionNatureDataAccess(installAttributes, logger).CfopAdd(transactionNatureCfopToSave);
                            // The new link stands in for a found entry, so the next step reads its
                            // TaxCfopID the same way.
                            cfopToSave = transactionNatureCfopToSave;
                        }
                    }

                    // DefaultCfopID is the tax CFOP's ID, not the ID of the link between CFOP and
                    // nature.
                    if (cfopToSave != null)
                        invoice.DefaultCfopID = cfopToSave.TaxCfopID;
                }

                // Only the exact upper-case text "SAÍDA" gives an outgoing invoice; any other
                // value, including empty, is treated as incoming.
                if (EmissorBrabedorImportFileColumn.OperationTypeID.GetDataRowValue(row) == "SAÍDA")
                    invoice.OperationTypeID = (int)OperationTypeEnum.Saida;
                else
                    invoice.OperationTypeID = (int)OperationTypeEnum.Entrada;

                // Company data is filled last so it sees the final person, nature and CFOP values.
                FillCompanyData(invoice, company);
            }
            catch { }
            // The returned invoice is not saved by this method; only the unit, item and CFOP link
            // records have been written.
            return invoice;
        }

        /// <summary>
        /// Maps one CT-e header row into an invoice with model CT-e and attaches carrier detail
        /// lists from the other tables in set, matched by this header's Danfe. Unlike the import
        /// path, it saves nothing and does no duplicate check.
        /// </summary>
        internal Invoice DatarowToCTe(DataRow info, DataSet set, ICompanyInvoice company)
        {
            // Values are read by column name, so a missing column throws from the DataRow indexer.
            // The recipient's document goes to Cpf when it has exactly 11 characters and to Cnpj
            // when it has exactly 14; any other length leaves both empty. The consignor fills the
            // Company and billing address, while CompanyCnpj goes to DeliveryCnpjCpf.
            var result = new Invoice
            {
                Danfe = info["Danfe"].ToString(),
                DefaultCfopCode = info["DefaultCfopCode"].ToString(),
                TransactionNature = new TransactionNature { Name = info["TransactionNatureName"].ToString() },
                InvoiceModel = (int)InvoiceModelEnum.CTe,
                InvoiceSerie = info["InvoiceSerie"].ToString(),
                InvoiceNumber = ToLong(info["InvoiceNumber"]),
                IssueDate = ToDate(info["IssueDateFormatted"]),
                PrintOrientationID = ToInt(info["PrintTypeID"]),
                EmissionCode = ToInt(info["EmissionTypeID"]),
                Environment = ToInt(info["EnvironmentID"]),
                OperationTypeCode = ToInt(info["OperationType"]),
                ServiceDescription = info["ServiceType"].ToString(),
                IcmsContributorTypeID = ToInt(info["TakenIcmsType"]),
                AdditionalInformation = info["AdditionalInformationFormatted"].ToString(),
                InvoiceCarrier = new InvoiceCarrier
                {
                    Ie = info["TransportIE"].ToString(),
                    Name = info["TransportName"].ToString(),
                    Address = info["TransportStreetAddress"].ToString(),
                    CarrierAddress = new Models.Person.CompanyAddress
                    {
                        Number = info["TransportNumberAddress"].ToString(),
                        Complement = info["TransportComplementAddress"].ToString(),
                        District = info["TransportQuarter"].ToString(),
                        City = info["TransportCity"].ToString(),
                        Zipcode = info["TransportZipCode"].ToString(),
                        State = info["TransportStateUF"].ToString()
                    },
                    Crt = ToInt(info["TransportCRT"]),
                    AnttCode = info["roadANTTCode"].ToString(),
                    DraftNumber = info["DraftNumber"].ToString(),
                    OperationNumber = info["OperationNumber"].ToString(),
                    ExpectedDeliveryDate = ToDate(info["ExpectedDeliveryDate"]),
                    FareCode = info["FareCode"].ToString(),
                    FareClassID = ToInt(info["FareClass"].ToString()),
                    FareValue = ToDouble(info["FareValue"]),
                    InstallmentAFRMM = ToDouble(info["InstallmentAFRMM"]),
                    AdditionalShipping = ToDouble(info["AdditionalShipping"]),
                    ShipIdentification = info["ShipIdentification"].ToString(),
                    TripNumber = ToInt(info["TripNumber"]),
                    TripDirectionID = ToInt(info["TripDirectionID"]),
                    ShipIrin = info["ShipIrin"].ToString(),
                    TrafficTypeID = ToInt(info["TrafficType"]),
                    BillingResponsibleID = ToInt(info["BillingResponsible"]),
                    IssuerRailway = ToInt(info["IssuerRailway"]),
                    MutualTrafficFreightValue = ToDouble(info["MutualTrafficFreightValue"]),
                    DanfeCTeOrigin = info["DanfeCTeOrigin"].ToString(),
                    RailwayFlow = info["RailwayFlow"].ToString(),
                    OperatorCertificateNumber = info["OperatorCertificateNumber"].ToString(),
                    TradableIndicatorID = ToInt(info["TradableIndicator"]),
                    InsurerName = info["InsurerName"].ToString(),
                    InsurerCNPJ = info["InsurerCNPJ"].ToString(),
                    PolicyNumber = info["PolicyNumber"].ToString(),
                    RegistrationNumber = info["RegistrationNumber"].ToString(),
                    MultimodalAccessKey = info["MultimodalAccessKey"].ToString(),
                },
                DeliveryCnpjCpf = info["CompanyCnpj"].ToString(),
                Company = new CompanyConfiguration
                {
                    Cnpj = info["ConsignorCPFCNPJ"].ToString(),
                    Ie = info["ConsignorIE"].ToString(),
                    OfficialName = info["ConsignorOfficialName"].ToString(),
                },
                CompanyFatAddress = new RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress
                {
                    StreetName = info["ConsignorStreet"].ToString(),
                    StreetNumber = info["ConsignorNumber"].ToString(),
                    AddressComplement = info["ConsignorComplement"].ToString(),
                    Quarter = info["ConsignorNeighbor"].ToString(),
                    City = info["ConsignorCity"].ToString(),
                    ZipCode = info["ConsignorZipcode"].ToString(),
                    StateUF = info["ConsignorUF"].ToString(),
                    CityIbgeCode = ToInt(info["ConsignorCityIbgeCode"])
                },
                PersonInvoice = new PersonInvoice
                {
                    Cpf = info["RecipientCnpjCpf"].ToString().Length == 11 ? info["RecipientCnpjCpf"].ToString() : string.Empty,
                    Cnpj = info["RecipientCnpjCpf"].ToString().Length == 14 ? info["RecipientCnpjCpf"].ToString() : string.Empty,
                    IcmsContributorTypeID = ToInt(info["RecipientIcmsType"]),
                    OfficialName = info["RecipientName"].ToString(),
                    Phone = info["RecipientPhone"].ToString(),
                    PersonInvoiceAddressList = new List<PersonInvoiceAddress>
                    {
                        new PersonInvoiceAddress
                        {
                            // The recipient gets a single address built from the Recipient*
                            // columns; country is given by its Bacen code and city by its IBGE
                            // code.
                            Address = info["RecipientStreetAddress"].ToString(),
                            Number = info["RecipientNumberAddress"].ToString(),
                            Complement = info["RecipientComplementAddress"].ToString(),
                            District = info["RecipientQuarter"].ToString(),
                            CityIbgeCode = ToInt(info["RecipientCityIbgeCode"]),
                            City = info["RecipientCity"].ToString(),
                            Zipcode = info["RecipientZipCode"].ToString(),
                            CountryBacenCode = ToInt(info["RecipientCountryBacenCode"]),
                        }
                    },
                    Email = info["RecipientEmail"].ToString()
                },
                Items = new List<InvoiceItem>()
                {
                    new InvoiceItem
                    {
                        // A CT-e has no goods line here, so one placeholder item with an empty
                        // name and barcode carries the CST, benefit code and total tax.
                        Name = string.Empty,
                        Item = new RalsaZo.Models.Catalog.Item
                        {
                            BarCode = string.Empty
                        },
                        CstDigit = ToInt(info["Cst"]),
                        BenefitCode = info["Bc"].ToString(),
                        TotalTax = ToDouble(info["TotalTax"]),
                        InvoiceItemTaxList = new List<InvoiceItemTax>
                        {
                            new InvoiceItemTax
                            {
                                // The only tax entry holds the rate, tax value, ST retention mode
                                // and rate, credit and reduction percentage from the header row.
                                Name = string.Empty,
                                Aliq = ToDouble(info["Aliq"]),
                                Tax = ToDouble(info["Tax"]),
                                IcmsSTTaxModeID = ToInt(info["IcmsSTRet"]),
                                AliquoteSubstitution = ToDouble(info["AliqSTRet"]),
                                IcmsCred = ToDouble(info["IcmsCred"]),
                                ReductionPercentual = ToDouble(info["ReductionPercentual"]),
                            }
                        }
                    }
                }
            };

            // DataSet.Tables returns null for a name that is not present, so each sibling table
            // may be null here.
            var rodo = set.Tables["Rodo"];
            var aereo = set.Tables["Aereo"];
            var dangerous = set.Tables["Dangerous"];
            var ferry = set.Tables["Ferry"];
            var rail = set.Tables["Rail"];
            var allowed = set.Tables["Allowed"];

            // Each helper filters its table to the rows whose Danfe equals this CT-e's Danfe;
            // ToList runs the lazy iterators now, so the lists are complete before
            // FillCompanyData.
            result.InvoiceCarrier.CollectionOrderList = GetRodo(rodo, result.Danfe).ToList();
            result.InvoiceCarrier.HandlingInformation = GetAereo(aereo, result.Danfe).ToList();
            result.InvoiceCarrier.InvoiceDangerousItem = GetDangerous(dangerous, result.Danfe).ToList();
            result.InvoiceCarrier.RailwayInvolvedList = GetRail(rail, result.Danfe).ToList();
            result.InvoiceCarrier.FerryList = GetFerry(ferry, result.Danfe).ToList();
            result.InvoiceDownloadAllowedList = GetAllowed(allowed, result.Danfe).ToList();

            try
            {
                // Company data is filled after all carrier lists are attached, the same order as
                // in the import path.
                FillCompanyData(result, company);
            }
            catch { }
            return result;
        }

        /// <summary>
        /// A lazy iterator over the road-transport collection orders; rows whose Danfe text differs
        /// from danfe are skipped.
        /// </summary>
        private static IEnumerable<CollectionOrder> GetRodo(DataTable rodo, string danfe)
        {
            foreach (DataRow rodos in rodo.Rows)
            {
                if (
                    rodos["Danfe"].ToString() == danfe
                )
                {
                    // When ToDate gives null, EmissionDate becomes default(DateTime), which is
                    // DateTime.MinValue, since the property needs a value.
                    yield return new CollectionOrder
                    {
                        Serial = rodos["CollectionOrderSerial"].ToString(),
                        OccNumber = ToInt(rodos["Number"]),
                        EmissionDate = ToDate(rodos["EmissionDate"]) ?? new DateTime(),
                        CNPJ = rodos["CNPJ"].ToString(),
                        InternalCode = rodos["InternalCode"].ToString(),
                        IE = rodos["IE"].ToString(),
                        UF = rodos["UF"].ToString(),
                        Phone = rodos["Phone"].ToString(),
                    };
                }
            }
        }

        /// <summary>
        /// Lists the air handling codes for one CT-e; a missing Aereo table simply yields nothing.
        /// </summary>
        private static IEnumerable<InvoiceHandlingInformation> GetAereo(DataTable table, string danfe)
        {
            if (table == null)
                yield break;

            foreach (DataRow row in table.Rows)
            {
                if (row["Danfe"].ToString() == danfe)
                {
                    // Only HandlingInformationCode is read from each matching row.
                    yield return new InvoiceHandlingInformation
                    {
                        Code = ToInt(row["HandlingInformationCode"])
                    };
                }
            }
        }

        /// <summary>
        /// Lists dangerous goods for one CT-e; a missing Dangerous table yields nothing.
        /// </summary>
        private static IEnumerable<InvoiceDangerousItem> GetDangerous(DataTable table, string danfe)
        {
            if (table == null)
                yield break;

            foreach (DataRow row in table.Rows)
            {
                if (row["Danfe"].ToString() == danfe)
                {
                    // The ONU number stays as text, while volume count, quantity and measurement
                    // unit pass through ToInt.
                    yield return new InvoiceDangerousItem
                    {
                        ONUNumber = row["ONUNumber"].ToString(),
                        DangerousArticlesVolNumber = ToInt(row["DangerousArticlesVolNumber"]),
                        DangerousArticlesQuantity = ToInt(row["DangerousArticlesQuantity"]),
                        MeasurementUnitID = ToInt(row["MeasurementUnit"])
                    };
                }
            }
        }

        /// <summary>
        /// Lists the railways involved for one CT-e; a missing Rail table yields nothing.
        /// </summary>
        private static IEnumerable<RailwayInvolved> GetRail(DataTable table, string danfe)
        {
            if (table == null)
                yield break;

            foreach (DataRow row in table.Rows)
            {
                if (row["Danfe"].ToString() == danfe)
                {
                    // Every column carries the RailwayInvolved prefix, and only the city IBGE code
                    // is converted to a number.
                    yield return new RailwayInvolved
                    {
                        CNPJ = row["RailwayInvolvedCNPJ"].ToString(),
                        InternalCode = row["RailwayInvolvedInternalCode"].ToString(),
                        IE = row["RailwayInvolvedIE"].ToString(),
                        OfficialName = row["RailwayInvolvedOfficialName"].ToString(),
                        Street = row["RailwayInvolvedStreet"].ToString(),
                        Number = row["RailwayInvolvedNumber"].ToString(),
                        Complement = row["RailwayInvolvedComplement"].ToString(),
                        Quarter = row["RailwayInvolvedQuarter"].ToString(),
                        CityIbgeCode = ToInt(row["RailwayInvolvedCityIbgeCode"]),
                        City = row["RailwayInvolvedCity"].ToString(),
                        Zipcode = row["RailwayInvolvedZipcode"].ToString(),
                        UF = row["RailwayInvolvedUF"].ToString(),
                    };
                }
            }
        }
    }
}
