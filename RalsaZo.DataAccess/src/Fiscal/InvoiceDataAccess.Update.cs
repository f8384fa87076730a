/*
 * Saves an edited invoice by building one set of Dapper parameters and calling the "InvoiceUpdate"
 * database procedure a single time. First it finalises the invoice's temporary IDs. Next it
 * flattens the collections nested under each item (taxes, batches, weapons, imports and their
 * additions, vehicle info) into flat lists, and turns these, the payments, the duplicates, the
 * carrier's lists and the referenced invoices into DataTables through the Create*Parameter
 * helpers. The header, party, address, carrier and company fields are then added as scalar
 * parameters, and the tables are attached as table-valued parameters. The seal and waterway tables
 * are filled through ref arguments of the container-detail helper, so they must exist before that
 * call.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using RalsaZo.Erp.Interfaces;
using RalsaZo.Library;
using RalsaZo.Library.Extensions;
using RalsaZo.Models;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Update reads invoice.Items, InvoiceCarrier, Company and CompanyFatAddress without null
        /// checks, so each of them must be set. Temporary IDs are resolved before any table is
        /// built, which lets the rows copied from the item and child objects carry the final IDs.
        /// The method returns nothing. Any failure from a helper or from Database.Execute
        /// propagates to the caller. Edits already made to the invoice object, such as the
        /// InRecovery reset below, are not undone when that happens.
        /// </summary>
        public void Update(Invoice invoice)
        {
            // Realiza o update dos IDs temporários no nota fiscal.
            UpdateInvoiceTempIDs(invoice);

            #region - Prepara tabela de itens.

            // Cria as tabelas de parametros.
            var InvoiceItemListTable = CreateInvoiceItemListParameter(invoice.Items);


            #endregion

            #region - Prepara tabela de itens de impostos.

            //Prepara lista de itens de impostos 
            var InvoiceItemTaxList = new List<InvoiceItemTax>();

            //Prepara lista de itens de impostos 
            invoice.Items.ForEach(x => x.InvoiceItemTaxList.ForEach(y => InvoiceItemTaxList.Add(y)));

            //Cria as tabelas de parametros.
            var InvoiceItemTaxListTable = CreateInvoiceItemTaxListParameter(InvoiceItemTaxList);

            #endregion

            #region - Prepara tabela de lançamentos.

            // Payments hang directly off the invoice rather than off each item, so the list is
            // passed without a flattening step.
            var InvoicePaymentListTable = CreateInvoicePaymentListParameter(invoice.Payments);

            #endregion

            #region - Prepara tabela de lote de itens de nota fiscal

            //Prepara lista de lote de itens
            var InvoiceItemBatchInfoList = new List<InvoiceItemBatchInfo>();

            //Preenche lista de lote de itens
            invoice.Items.ForEach(x => x.BacthInfo?.ForEach(y => InvoiceItemBatchInfoList.Add(y)));

            //Cria as tabelas de parametros.
            var InvoiceItemBatchInfoListTable = CreateInvoiceItemBatchInfoParameter(InvoiceItemBatchInfoList);

            #endregion

            #region  - Prepara tabela de duplicatas

            // This table is built in every case. It is attached as a parameter only when it has at
            // least one row.
            var InvoiceItemDuplicaListTable = CreateInvoiceDuplicateListParameter(invoice.Duplicates);

            #endregion

            #region - Prepara tabela de armas da nota fiscal

            //Prepara lista de armas de item da nota fiscal.
            var InvoiceItemWeaponInfoList = new List<InvoiceItemWeaponInfo>();

            //Preenche lista de armas de item da nota fiscal.
            invoice.Items.ForEach(x => x.WeaponInfo?.ForEach(y => InvoiceItemWeaponInfoList.Add(y)));

            //Cria as tabelas de parametros.
            var InvoiceItemWeaponInfoListTable = CreateInvoiceItemWeaponInfoParameter(InvoiceItemWeaponInfoList);

            #endregion

            #region - Prepara tabela de itens de importação da nota fiscal

            //Prepara lista de itens de importação
            var InvoiceItemImportList = new List<InvoiceItemImport>();

            //Preenche lista de itens de importação
            invoice.Items.ForEach(x => x.ItemImport?.ForEach(y => InvoiceItemImportList.Add(y)));

            //Cria as tabelas de parametros.
            var InvoiceItemImportListTable = CreateInvoiceItemImportParameter(InvoiceItemImportList);

            #endregion

            #region - Prepara tabela de adições dos itens de importação.

            //Prepara lista de adições dos itens de importação
            var InvoiceItemImportAddition = new List<InvoiceItemImportAddition>();

            //Prepara lista de adições de itens de nota fiscal.
            invoice.Items.ForEach(x => x.ItemImport?.ForEach(y => y.Additions?.ForEach(z => InvoiceItemImportAddition.Add(z))));

            //Cria as tabelas de parametros.
            var InvoiceItemImportAdditionTable = CreateInvoiceItemImportAdditionsParameter(InvoiceItemImportAddition);

            #endregion

            #region - Prepara tabela de itens de veículo para nota fiscal.

            // VehicleInfo is a single object per item, not a list, so each item gives at most one
            // row. For example, three items where only the second has VehicleInfo produce a list
            // with one entry.
            var InvoiceItemVehicleInfoList = new List<InvoiceItemVehicleInfo>();

            //Prepara lista de itens de veículos
            invoice.Items.ForEach(x =>
            {
                // Items without vehicle data are skipped, so the table never holds a null entry.
                // If no item has VehicleInfo, the list stays empty and is still turned into a
                // table.
                if (x.VehicleInfo == null) return;
                InvoiceItemVehicleInfoList.Add(x.VehicleInfo);
            });

            // Cria a tabela de parametro.
            var InvoiceItemVehicleInfoListTable = CreateInvoiceItemVehicleInfoParameter(InvoiceItemVehicleInfoList);

            #endregion

            #region - Prepara tabela de ordens de coleta das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceCollectionOrdersListTable = CreateCollectionOrderListParameter(invoice.InvoiceCarrier.CollectionOrderList);

            #endregion

            #region - Prepara tabela de instruções de manuseio das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceHandlingInformationListTable = CreateInvoiceHandlingInformationListParameter(invoice.InvoiceCarrier.HandlingInformation);

            #endregion

            #region - Prepara tabela de itens perigosos da carga das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceDangerousItemListTable = CreateInvoiceDangerousItemListParameter(invoice.InvoiceCarrier.InvoiceDangerousItem);

            #endregion

            #region - Prepara tabela de informações ferroviárias das informações do transporte.

            // Cria a tabela de parametro.
            var RailwayInvolvedListTable = CreateRailwayInvolvedInformationListParameter(invoice.InvoiceCarrier.RailwayInvolvedList);

            #endregion

            #region - Prepara tabela da travessia com balsa das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceFerryListTable = CreateInvoiceFerryListParameter(invoice.InvoiceCarrier.FerryList);

            #endregion

            #region - Prepara tabela dos lacres das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceSealListTable = new DataTable();

            #endregion

            #region - Prepara tabela das informações hidroviárias das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceWaterwayInformationListTable = new DataTable();

            #endregion

            #region - Prepara tabela dos detalhes do container das informações do transporte.

            // Cria a tabela de parametro.
            var InvoiceContainerDetailListTable = CreateInvoiceContainerDetailListParameter(invoice.InvoiceCarrier.ContainerDetails,
                ref InvoiceSealListTable,
                ref InvoiceWaterwayInformationListTable);

            #endregion

            #region -  Prepara tabela de nota fiscal referenciada das informações do objeto nota fiscal.

            // Referenced invoices come from the invoice itself, not from the carrier. Like the
            // carrier tables, this one is attached only when it has rows.
            var RefInvoiceInformationListTable = CreateRefInvoiceInformationListParameter(invoice.RefInvoiceInformationList);

            #endregion

            #region - Executa update.

            // Cria os parametros dapper
            var param = new DynamicParameters();
            // Every name given to Add must match a parameter that "InvoiceUpdate" expects. A
            // renamed key stops the value from reaching the procedure. installID comes from
            // installAttributes, not from the invoice.
            param.Add("installID", installAttributes.ClientId);
            param.Add("InvoiceID", invoice.InvoiceID);
            // The header fields from here on are added without a condition, so a null property is
            // still sent, as a null value. This differs from the fields further down that are
            // added only when present.
            param.Add("InvoiceNumber", invoice.InvoiceNumber);
            param.Add("InvoiceSerie", invoice.InvoiceSerie);
            param.Add("OriginID", invoice.OriginID);
            param.Add("OriginKey", invoice.OriginKey);
            param.Add("IssueDate", invoice.IssueDate);
            param.Add("UseInputOutputHour", invoice.UseInputOutputHour);
            param.Add("InputOutputDate", invoice.InputOutputDate);
            param.Add("CancelDate", invoice.CancelDate);
            param.Add("CorrectionDate", invoice.CorrectionDate);
            param.Add("Correction", invoice.Correction);
            param.Add("Total", invoice.Total);
            param.Add("ProductTotal", invoice.ProductTotal);
            param.Add("ServiceTotal", invoice.ServiceTotal);
            param.Add("Discount", invoice.Discount);
            param.Add("Shipping", invoice.Shipping);
            param.Add("GeneralTaxes", invoice.GeneralTaxes);
            param.Add("Insurance", invoice.Insurance);
            param.Add("Deduction", invoice.Deduction);
            param.Add("FederalTax", invoice.FederalTax);
            param.Add("ImportTax", invoice.ImportTax);
            param.Add("StateTax", invoice.StateTax);
            param.Add("MunicipalTax", invoice.MunicipalTax);
            param.Add("TotalTax", invoice.TotalTax);
            param.Add("PersonInvoiceID", invoice.PersonInvoiceID);
            param.Add("BillingAddressID", invoice.BillingAddressID);
            param.Add("PickupAddressID", invoice.PickupAddressID);
            param.Add("DeliveryAddressID", invoice.DeliveryAddressID);
            // Both CNPJ/CPF fields pass through RemoveSpecialCharacters before they are sent.
            // These two are not also run through RemoveSpaces, unlike the recipient's documents
            // below.
            param.Add("RemoveCnpjCpf", invoice.RemoveCnpjCpf.RemoveSpecialCharacters());
            param.Add("DeliveryCnpjCpf", invoice.DeliveryCnpjCpf.RemoveSpecialCharacters());
            param.Add("CompanyCrt", invoice.CompanyCrt);
            param.Add("InvoiceModel", invoice.InvoiceModel);
            param.Add("PrintOrientationID", invoice.PrintOrientationID);
            param.Add("OperationTypeID", invoice.OperationTypeID);
            param.Add("OperationTypeCode", invoice.OperationTypeCode);
            param.Add("TransactionNatureID", invoice.TransactionNatureID);
            param.Add("DefaultCfopID", invoice.DefaultCfopID);
            // This value can be replaced later. Dapper keeps one entry per name, so when
            // PersonInvoice is present its IcmsContributorTypeID, added under the same name below,
            // overrides this invoice-level value.
            param.Add("IcmsContributorTypeID", invoice.IcmsContributorTypeID);
            param.Add("IsConsumer", invoice.IsConsumer);
            param.Add("IsSubcontractCTe", invoice.IsSubcontractCTe);
            // OfflineID is left out completely when null or empty, rather than sent as null. In
            // that case the procedure receives no argument for it.
            if (!string.IsNullOrEmpty(invoice.OfflineID))
                param.Add("OfflineID", invoice.OfflineID);
            // IsImported is sent only when it has a value. A null leaves the parameter absent
            // instead of passing null.
            if (invoice.IsImported != null)
                param.Add("IsImported", invoice.IsImported);
            // The incoming InRecovery value is captured as OriginKeyRecovery before the property
            // is reset, so the order of these lines matters. For example, InRecovery 7 sends
            // OriginKeyRecovery 7 and InRecovery 0. The invoice object keeps the 0 afterwards,
            // even if the update fails.
            if (invoice.InRecovery != null)
            {
                param.Add("OriginKeyRecovery", invoice.InRecovery);
                invoice.InRecovery = 0;
                param.Add("InRecovery", invoice.InRecovery);
            }
            param.Add("ReturnAccessKey", invoice.ReturnAccessKey);
            param.Add("TargetIssueCode", invoice.TargetIssueCode);
            param.Add("CompanyActivityCodeID", invoice.CompanyActivityCodeID);
            param.Add("CompanyActivityCode", invoice.CompanyActivityCode);
            param.Add("IbptSource", invoice.IbptSource);
            param.Add("InvoiceConsumerPresenceCode", invoice.InvoiceConsumerPresenceCode);
            param.Add("IntermediaryCode", invoice.IntermediaryCode);
            param.Add("IntermediaryCNPJ", invoice.IntermediaryCNPJ);
            param.Add("IntermediaryIdentification", invoice.IntermediaryIdentification);
            // The contingency date and reason are added only when present, each checked on its
            // own. One can therefore be sent without the other.
            if (invoice.ContingencyDate != null)
                param.Add("ContingencyDate", invoice.ContingencyDate);
            if (!string.IsNullOrEmpty(invoice.ContingencyReason))
                param.Add("ContingencyReason", invoice.ContingencyReason);
            // Texts, document links and protocol numbers from here on are passed exactly as stored
            // on the invoice, with no cleanup.
            param.Add("AdditionalInformation", invoice.AdditionalInformation);
            param.Add("AdditionalInformationTax", invoice.AdditionalInformationTax);
            param.Add("Danfe", invoice.Danfe);
            param.Add("QRCode", invoice.QRCode);
            param.Add("XmlUrl", invoice.XmlUrl);
            param.Add("ReferenceXmlUrl", invoice.ReferenceXmlUrl);
            param.Add("CancelXmlUrl", invoice.CancelXmlUrl);
            param.Add("Protocol", invoice.Protocol);
            param.Add("ProtocolXmlUrl", invoice.ProtocolXmlUrl);
            param.Add("CancelProtocol", invoice.CancelProtocol);
            param.Add("CancelProtocolXmlUrl", invoice.CancelProtocolXmlUrl);
            param.Add("CorrectionProtocol", invoice.CorrectionProtocol);
            param.Add("CorrectionProtocolXmlUrl", invoice.CorrectionProtocolXmlUrl);
            param.Add("CorrectionXmlUrl", invoice.CorrectionXmlUrl);
            param.Add("CorrectionSequence", invoice.CorrectionSequence);
            // Recipient data is sent only when PersonInvoice is loaded. The documents and phone
            // are cleaned of special characters and spaces. Ie and Im are further reduced with
            // GetNumericCharacters, and IsClient goes as the integer 1 or 0 instead of a boolean.
            if(invoice.PersonInvoice != null)
            {
                param.Add("OfficialName", invoice.PersonInvoice.OfficialName);
                param.Add("PersonEntityType", invoice.PersonInvoice.PersonEntityType);
                param.Add("Cnpj", invoice.PersonInvoice.Cnpj.RemoveSpecialCharacters().RemoveSpaces());
                param.Add("Cpf", invoice.PersonInvoice.Cpf.RemoveSpecialCharacters().RemoveSpaces());
                param.Add("Phone", invoice.PersonInvoice.Phone.RemoveSpecialCharacters().RemoveSpaces());
                param.Add("Ie", invoice.PersonInvoice.Ie.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
                param.Add("IsClient", invoice.PersonInvoice.IsClient ? 1 : 0);
                param.Add("IcmsContributorTypeID", invoice.PersonInvoice.IcmsContributorTypeID);
                param.Add("FiscalRecipientEmail", invoice.PersonInvoice.FiscalRecipientEmail);
                param.Add("Im", invoice.PersonInvoice.Im.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
            }
            // The billing zipcode is cleaned and then passed through Application.OnlyNumbers. A
            // null IsProvisionStart is sent as false, so this flag is never null while the address
            // exists.
            if (invoice.BillingAddress != null)
            {
                param.Add("BillingAddress", invoice.BillingAddress.Address);
                param.Add("BillingNumber", invoice.BillingAddress.Number);
                param.Add("BillingComplement", invoice.BillingAddress.Complement);
                param.Add("BillingDistrict", invoice.BillingAddress.District);
                param.Add("BillingCityIbgeCode", invoice.BillingAddress.CityIbgeCode);
                param.Add("BillingCity", invoice.BillingAddress.City);
                param.Add("BillingState", invoice.BillingAddress.State);
                param.Add("BillingZipcode", Application.OnlyNumbers(invoice.BillingAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                param.Add("BillingCountry", invoice.BillingAddress.Country);
                param.Add("BillingIsProvisionStart", invoice.BillingAddress.IsProvisionStart ?? false);
            }
            // The consignor's party ID comes from ConsignorInvoice.PersonInvoiceID, while its
            // address ID comes from the invoice's own ConsignorAddressID. Both are sent only when
            // ConsignorInvoice is set.
            if (invoice.ConsignorInvoice != null)
            {
                param.Add("ConsignorInvoiceID", invoice.ConsignorInvoice.PersonInvoiceID);
                param.Add("ConsignorAddressID", invoice.ConsignorAddressID);
                param.Add("ConsignorOfficialName", invoice.ConsignorInvoice.OfficialName);
                param.Add("ConsignorPersonEntityType", invoice.ConsignorInvoice.PersonEntityType);
                // The consignor's Cnpj is read when present, otherwise its Cpf, and either is sent
                // through this same CnpjCpf parameter.
                param.Add("ConsignorCnpjCpf", (string.IsNullOrEmpty(invoice.ConsignorInvoice.Cnpj) ? invoice.ConsignorInvoice.Cpf : invoice.ConsignorInvoice.Cnpj).RemoveSpecialCharacters().RemoveSpaces());
                param.Add("ConsignorPhone", invoice.ConsignorInvoice.Phone.RemoveSpecialCharacters().RemoveSpaces());
                param.Add("ConsignorIe", invoice.ConsignorInvoice.Ie.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
                param.Add("ConsignorFiscalRecipientEmail", invoice.ConsignorInvoice.FiscalRecipientEmail);
            }
            // The consignor address is checked apart from ConsignorInvoice, so either block can be
            // sent without the other. Unlike billing and delivery, this block sends no
            // IsProvisionStart.
            if (invoice.ConsignorAddress != null)
            {
                param.Add("ConsignorAddress", invoice.ConsignorAddress.Address);
                param.Add("ConsignorNumber", invoice.ConsignorAddress.Number);
                param.Add("ConsignorComplement", invoice.ConsignorAddress.Complement);
                param.Add("ConsignorDistrict", invoice.ConsignorAddress.District);
                param.Add("ConsignorCityIbgeCode", invoice.ConsignorAddress.CityIbgeCode);
                param.Add("ConsignorCity", invoice.ConsignorAddress.City);
                param.Add("ConsignorState", invoice.ConsignorAddress.State);
                param.Add("ConsignorZipcode", Application.OnlyNumbers(invoice.ConsignorAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                param.Add("ConsignorCountry", invoice.ConsignorAddress.Country);
            }
            // The pickup address sends no country and no IsProvisionStart flag. Only the listed
            // fields reach the procedure when it is present.
            if (invoice.PickupAddress != null)
            {
                param.Add("PickupAddress", invoice.PickupAddress.Address);
                param.Add("PickupNumber", invoice.PickupAddress.Number);
                param.Add("PickupComplement", invoice.PickupAddress.Complement);
                param.Add("PickupDistrict", invoice.PickupAddress.District);
                param.Add("PickupCityIbgeCode", invoice.PickupAddress.CityIbgeCode);
                param.Add("PickupCity", invoice.PickupAddress.City);
                param.Add("PickupState", invoice.PickupAddress.State);
                param.Add("PickupZipcode", Application.OnlyNumbers(invoice.PickupAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
            }
            // The delivery address cleans its zipcode the same way as billing, and a null
            // IsProvisionStart becomes false.
            if (invoice.DeliveryAddress != null)
            {
                param.Add("DeliveryAddress", invoice.DeliveryAddress.Address);
                param.Add("DeliveryNumber", invoice.DeliveryAddress.Number);
                param.Add("DeliveryComplement", invoice.DeliveryAddress.Complement);
                param.Add("DeliveryDistrict", invoice.DeliveryAddress.District);
                param.Add("DeliveryCityIbgeCode", invoice.DeliveryAddress.CityIbgeCode);
                param.Add("DeliveryCity", invoice.DeliveryAddress.City);
                param.Add("DeliveryState", invoice.DeliveryAddress.State);
                param.Add("DeliveryZipcode", Application.OnlyNumbers(invoice.DeliveryAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                param.Add("DeliveryIsProvisionStart", invoice.DeliveryAddress.IsProvisionStart ?? false);
            }
            // The carrier's basic fields are always sent when a carrier exists. Each mode-specific
            // field after VehicleState is added only when it is non-null or, for strings,
            // non-empty. The carrier's Ie goes under TransportIe so it does not overwrite the
            // recipient's Ie added above, while Address, City, State and Zipcode use the bare
            // names.
            if (invoice.InvoiceCarrier != null)
            {
                param.Add("VehiclePlate", invoice.InvoiceCarrier.VehiclePlate);
                param.Add("AnttCode", invoice.InvoiceCarrier.AnttCode);
                param.Add("VolumeType", invoice.InvoiceCarrier.VolumeType);
                param.Add("VolumeNumber", invoice.InvoiceCarrier.VolumeNumber);
                param.Add("VolumeMark", invoice.InvoiceCarrier.VolumeMark);
                param.Add("VolumeAmount", invoice.InvoiceCarrier.VolumeAmount);
                param.Add("MeasureTypeID", invoice.InvoiceCarrier.MeasureTypeID);
                param.Add("NetWeight", invoice.InvoiceCarrier.NetWeight);
                param.Add("GrossWeight", invoice.InvoiceCarrier.GrossWeight);
                param.Add("ShippingTypeID", invoice.InvoiceCarrier.ShippingTypeID);
                param.Add("ShippingTypeCode", invoice.InvoiceCarrier.ShippingTypeCode);
                // The carrier document is cleaned like the recipient's. The carrier Zipcode also
                // passes through Application.OnlyNumbers.
                param.Add("CnpjCpf", invoice.InvoiceCarrier.CnpjCpf.RemoveSpecialCharacters().RemoveSpaces());
                param.Add("Name", invoice.InvoiceCarrier.Name);
                param.Add("TransportIe", invoice.InvoiceCarrier.Ie);
                param.Add("Address", invoice.InvoiceCarrier.Address);
                param.Add("City", invoice.InvoiceCarrier.City);
                param.Add("State", invoice.InvoiceCarrier.State);
                param.Add("Zipcode", Application.OnlyNumbers(invoice.InvoiceCarrier.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                param.Add("VehicleState", invoice.InvoiceCarrier.VehicleState);
                // Each optional carrier field below is omitted when absent. This means the
                // procedure gets no argument at all, instead of a null.
                if (invoice.InvoiceCarrier.ExpectedDeliveryDate != null)
                    param.Add("ExpectedDeliveryDate", invoice.InvoiceCarrier.ExpectedDeliveryDate);
                if (invoice.InvoiceCarrier.FareClassID != null)
                    param.Add("FareClassID", invoice.InvoiceCarrier.FareClassID);
                if (invoice.InvoiceCarrier.FareValue != null)
                    param.Add("FareValue", invoice.InvoiceCarrier.FareValue);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.DraftNumber))
                    param.Add("DraftNumber", invoice.InvoiceCarrier.DraftNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.OperationNumber))
                    param.Add("OperationNumber", invoice.InvoiceCarrier.OperationNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.FareCode))
                    param.Add("FareCode", invoice.InvoiceCarrier.FareCode);
                if (invoice.InvoiceCarrier.TrafficTypeID != null)
                    param.Add("TrafficTypeID", invoice.InvoiceCarrier.TrafficTypeID);
                if (invoice.InvoiceCarrier.BillingResponsibleID != null)
                    param.Add("BillingResponsibleID", invoice.InvoiceCarrier.BillingResponsibleID);
                if (invoice.InvoiceCarrier.IssuerRailway != null)
                    param.Add("IssuerRailway", invoice.InvoiceCarrier.IssuerRailway);
                if (invoice.InvoiceCarrier.MutualTrafficFreightValue != null)
                    param.Add("MutualTrafficFreightValue", invoice.InvoiceCarrier.MutualTrafficFreightValue);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.DanfeCTeOrigin))
                    param.Add("DanfeCTeOrigin", invoice.InvoiceCarrier.DanfeCTeOrigin);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.RailwayFlow))
                    param.Add("RailwayFlow", invoice.InvoiceCarrier.RailwayFlow);
                if (invoice.InvoiceCarrier.InstallmentAFRMM != null)
                    param.Add("InstallmentAFRMM", invoice.InvoiceCarrier.InstallmentAFRMM);
                if (invoice.InvoiceCarrier.AdditionalShipping != null)
                    param.Add("AdditionalShipping", invoice.InvoiceCarrier.AdditionalShipping);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.ShipIdentification))
                    param.Add("ShipIdentification", invoice.InvoiceCarrier.ShipIdentification);
                if (invoice.InvoiceCarrier.TripNumber != null)
                    param.Add("TripNumber", invoice.InvoiceCarrier.TripNumber);
                if (invoice.InvoiceCarrier.TripDirectionID != null)
                    param.Add("TripDirectionID", invoice.InvoiceCarrier.TripDirectionID);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.ShipIrin))
                    param.Add("ShipIrin", invoice.InvoiceCarrier.ShipIrin);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.OperatorCertificateNumber))
                    param.Add("OperatorCertificateNumber", invoice.InvoiceCarrier.OperatorCertificateNumber);
                if (invoice.InvoiceCarrier.TradableIndicatorID != null)
                    param.Add("TradableIndicatorID", invoice.InvoiceCarrier.TradableIndicatorID);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.InsurerName))
                    param.Add("InsurerName", invoice.InvoiceCarrier.InsurerName);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.InsurerCNPJ))
                    param.Add("InsurerCNPJ", invoice.InvoiceCarrier.InsurerCNPJ);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.PolicyNumber))
                    param.Add("PolicyNumber", invoice.InvoiceCarrier.PolicyNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.RegistrationNumber))
                    param.Add("RegistrationNumber", invoice.InvoiceCarrier.RegistrationNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.MultimodalAccessKey))
                    param.Add("MultimodalAccessKey", invoice.InvoiceCarrier.MultimodalAccessKey);
                if (invoice.InvoiceCarrier.isMultimodalCte != null)
                    param.Add("isMultimodalCte", invoice.InvoiceCarrier.isMultimodalCte);
            }
            // CompanyID is always sent as 1, whatever company the invoice carries. The company's
            // names and address fields come from invoice.Company and invoice.CompanyFatAddress.
            param.Add("CompanyID", 1);
            param.Add("CompanyOfficialName", invoice.Company.OfficialName);
            param.Add("CompanyAlternativeName", invoice.Company.AlternativeName);
            // The CNPJ, phone and IE are reduced to digits and sent as nullable Int64, so any
            // leading zero is not kept. For example, digits 01234567000189 become the number
            // 1234567000189.
            var CompanyCnpj = invoice.Company.Cnpj.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters().ToInt64Nullable();
            param.Add("CompanyCnpjCpf", CompanyCnpj);
            var CompanyPhone = invoice.Company.Phone.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters().ToInt64Nullable();
            param.Add("CompanyPhone", CompanyPhone);
            var CompanyIe = invoice.Company.Ie.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters().ToInt64Nullable();
            param.Add("CompanyIe", CompanyIe);
            // The municipal registration stays a string with only special characters and spaces
            // removed, unlike the numeric company fields above.
            param.Add("CompanyIm", invoice.Company.Im.RemoveSpecialCharacters().RemoveSpaces());
            param.Add("CompanyEmail", invoice.Company.Email);
            param.Add("CompanyStreetName", invoice.CompanyFatAddress.StreetName);
            param.Add("CompanyStreetNumber", invoice.CompanyFatAddress.StreetNumber);
            param.Add("CompanyAddressComplement", invoice.CompanyFatAddress.AddressComplement);
            param.Add("CompanyQuarter", invoice.CompanyFatAddress.Quarter);
            param.Add("CompanyCityIbgeCode", invoice.CompanyFatAddress.CityIbgeCode);
            param.Add("CompanyCity", invoice.CompanyFatAddress.City);
            param.Add("CompanyStateUF", invoice.CompanyFatAddress.StateUF);
            // The company zipcode is cleaned but not passed through Application.OnlyNumbers,
            // unlike the party and carrier zipcodes.
            param.Add("CompanyZipCode", invoice.CompanyFatAddress.ZipCode.RemoveSpecialCharacters().RemoveSpaces());
            param.Add("CompanyCountry", invoice.CompanyFatAddress.Country);
            param.Add("CompanyCountryBacenCode", invoice.CompanyFatAddress.CountryBacenCode);
            param.Add("CompanyStateIbgeCode", invoice.CompanyFatAddress.StateIbgeCode);
            // A null company IsProvisionStart is sent as false.
            param.Add("CompanyIsProvisionStart", invoice.CompanyFatAddress.IsProvisionStart ?? false);
            // Parametros de tabelas.
            param.Add("InvoiceItemList", Database.GetTableValueParameter(InvoiceItemListTable, "dbo.InvoiceItemTableType"));
            // Each table goes with the name of a database table type, and the type name must match
            // the table's columns. The item-level tables are attached even when empty.
            param.Add("InvoiceItemTaxList", Database.GetTableValueParameter(InvoiceItemTaxListTable, "dbo.InvoiceItemTaxTableType"));
            param.Add("InvoicePaymentList", Database.GetTableValueParameter(InvoicePaymentListTable, "dbo.InvoicePaymentTableType"));
            param.Add("InvoiceItemBatchInfo", Database.GetTableValueParameter(InvoiceItemBatchInfoListTable, "dbo.InvoiceItemBatchInfoTableType"));
            param.Add("InvoiceItemWeaponInfo", Database.GetTableValueParameter(InvoiceItemWeaponInfoListTable, "dbo.InvoiceItemWeaponInfoTableType"));
            param.Add("InvoiceItemImport", Database.GetTableValueParameter(InvoiceItemImportListTable, "dbo.InvoiceItemImportTableType"));
            param.Add("InvoiceItemVehicleInfo", Database.GetTableValueParameter(InvoiceItemVehicleInfoListTable, "dbo.InvoiceItemVehicleInfoTableType"));
            param.Add("InvoiceItemImportAddition", Database.GetTableValueParameter(InvoiceItemImportAdditionTable, "dbo.InvoiceItemImportAdditionTableType"));

            // From here, each table is attached only when it has rows, so an empty list leaves the
            // procedure parameter unsupplied. The seal and waterway tables checked below are the
            // ones the container-detail helper filled through ref.
            if (InvoiceCollectionOrdersListTable.Rows.Count > 0)
                param.Add("InvoiceCollectionOrdersList", Database.GetTableValueParameter(InvoiceCollectionOrdersListTable, "dbo.InvoiceCollectionOrdersTableType"));

            if (InvoiceHandlingInformationListTable.Rows.Count > 0)
                param.Add("InvoiceHandlingInformationsList", Database.GetTableValueParameter(InvoiceHandlingInformationListTable, "dbo.InvoiceHandlingInformationTableType"));

            if (InvoiceDangerousItemListTable.Rows.Count > 0)
                param.Add("InvoiceDangerousItemsList", Database.GetTableValueParameter(InvoiceDangerousItemListTable, "dbo.InvoiceDangerousItemTableType"));

            if (RailwayInvolvedListTable.Rows.Count > 0)
                param.Add("InvoiceRailwayInvolvedList", Database.GetTableValueParameter(RailwayInvolvedListTable, "dbo.InvoiceRailwayInvolvedTableType"));

            if (InvoiceFerryListTable.Rows.Count > 0)
                param.Add("InvoiceFerryList", Database.GetTableValueParameter(InvoiceFerryListTable, "dbo.InvoiceFerryTableType"));

            if (InvoiceSealListTable.Rows.Count > 0)
                param.Add("InvoiceSealList", Database.GetTableValueParameter(InvoiceSealListTable, "dbo.InvoiceSealTableType"));

            if (InvoiceWaterwayInformationListTable.Rows.Count > 0)
                param.Add("InvoiceWaterwayInformationList", Database.GetTableValueParameter(InvoiceWaterwayInformationListTable, "dbo.InvoiceWaterwayInformationTableType"));

            if (InvoiceContainerDetailListTable.Rows.Count > 0)
                param.Add("InvoiceContainerDetailList", Database.GetTableValueParameter(InvoiceContainerDetailListTable, "dbo.InvoiceContainerDetailTableType"));

            if (InvoiceItemDuplicaListTable.Rows.Count > 0)
                param.Add("InvoiceDuplicateList", Database.GetTableValueParameter(InvoiceItemDuplicaListTable, "dbo.InvoiceDuplicateTableType"));

            if (RefInvoiceInformationListTable.Rows.Count > 0)
                param.Add("RefInvoiceInformationList", Database.GetTableValueParameter(RefInvoiceInformationListTable, "dbo.RefInvoiceInformationTableType"));

            // IsIssRetained depends on PersonInvoice and is checked again here, apart from the
            // recipient block above.
            if (invoice.PersonInvoice != null)
                param.Add("IsIssRetained", invoice.PersonInvoice.IsIssRetained);
            param.Add("IPTUCredit", invoice.IPTUCredit);
            param.Add("ServiceDescription", invoice.ServiceDescription);
            param.Add("IsExterior", invoice.IsExterior);
            param.Add("ExportLeavingUF", invoice.ExportLeavingUF);
            param.Add("ExportLeavingLocal", invoice.ExportLeavingLocal);
            param.Add("ExportShippingPlace", invoice.ExportShippingPlace);
            // These nullable flags are always sent, with null turned into false.
            param.Add("InHomologation", invoice.InHomologation ?? false);
            param.Add("IsGlobalizedCTe", invoice.IsGlobalizedCTe ?? false);
            param.Add("IsMultipleRecipients", invoice.IsMultipleRecipients ?? false);
            param.Add("IsMultipleSenders", invoice.IsMultipleSenders ?? false);

            // The substitution flag and its access key are sent together, and only when the flag
            // has a value. A null flag leaves both out.
            if (invoice.IsSubstitutionCTe != null)
            {
                param.Add("IsSubstitutionCTe", invoice.IsSubstitutionCTe ?? false);
                param.Add("SubstitutionAccessKey", invoice.SubstitutionAccessKey);
            }

            // The complementary CT-e flag and its access key follow the same rule: both are sent
            // only when the flag is non-null.
            if (invoice.IsComplementaryCTe != null)
            {
                param.Add("IsComplementaryCTe", invoice.IsComplementaryCTe ?? false);
                param.Add("ComplementaryCTeAccessKey", invoice.ComplementaryCTeAccessKey);
            }

            // TakenInvoiceID is added only when it has a value. Otherwise the parameter is absent.
            if (invoice.TakenInvoiceID != null)
                param.Add("TakenInvoiceID", invoice.TakenInvoiceID ?? 0);

            // The import customs expenses and the import IOF are each sent only when set. They are
            // the last parameters before the procedure runs, with the class logger and the extra
            // numeric argument 180.
            if (invoice.ImportCustomsExpenses != null)
                param.Add("ImportCustomsExpenses", invoice.ImportCustomsExpenses);
            if (invoice.ImportIOF != null)
                param.Add("ImportIOF", invoice.ImportIOF);
            // Execução da procedure.
            Database.Execute("InvoiceUpdate", param, logger, 180);

            #endregion
        }
    }
}
