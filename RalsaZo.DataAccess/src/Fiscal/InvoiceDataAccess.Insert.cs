/*
 * Saves a complete invoice through one call to the InvoiceInsert stored procedure and writes the
 * value that call returns back onto invoice.InvoiceID. Insert first flattens the nested per-item
 * collections (taxes, batches, weapon, import, import additions, vehicle) into flat lists, then
 * turns those and the payment, duplicate, carrier and referenced-invoice collections into
 * DataTables with the class's Create helpers. It then fills one DynamicParameters set from the
 * invoice's own fields, its recipient, consignor, address, carrier and company sections, and those
 * tables sent as table-valued parameters tagged with SQL table type names. Many sections and
 * optional values are added only when present, so the set of parameter names varies from one
 * invoice to the next.
 */
using System.Collections.Generic;
using System.Data;
using Dapper;
using RalsaZo.DataAccess;
using RalsaZo.Library.Extensions;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Fiscal
{
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Items, Company, CompanyFatAddress and InvoiceCarrier are read with no null check, so
        /// Insert needs all of them set. PersonInvoice, ConsignorInvoice and the four address
        /// sections may be null, and their parameters are then left out. Nothing is returned: the
        /// caller reads the new ID from invoice.InvoiceID once the call completes.
        /// </summary>
        public void Insert(Invoice invoice)
        {
            // This runs before any table is built, so every table below reflects any change it
            // makes to the invoice or its items.
            this.UpdateInvoiceTempIDs(invoice);
            // The items form one table. Their nested collections are collected into separate flat
            // lists below, one per kind, so parent rows and child rows reach the procedure as
            // separate tables instead of nested objects.
            DataTable invoiceItemListParameter = this.CreateInvoiceItemListParameter(invoice.Items);

            // Taxes from every item go into one list in item order. This is the one child list
            // gathered without ?., so each item's InvoiceItemTaxList must be non-null or ForEach
            // throws NullReferenceException.
            List<InvoiceItemTax> InvoiceItemTaxList = new List<InvoiceItemTax>();
            invoice.Items.ForEach(x => x.InvoiceItemTaxList.ForEach(y => InvoiceItemTaxList.Add(y)));
            DataTable invoiceItemTaxListParameter = this.CreateInvoiceItemTaxListParameter(InvoiceItemTaxList);

            List<InvoiceItemBatchInfo> InvoiceItemBatchInfoList = new List<InvoiceItemBatchInfo>();
            // The ?. skips items whose BacthInfo is null instead of throwing. If no item has batch
            // info the list is empty, but its table is still built and sent below, because the
            // item-level tables are never dropped.
            invoice.Items.ForEach(x => x.BacthInfo?.ForEach(y => InvoiceItemBatchInfoList.Add(y)));
            DataTable invoiceItemBatchInfoParameter = this.CreateInvoiceItemBatchInfoParameter(InvoiceItemBatchInfoList);

            List<InvoiceItemWeaponInfo> InvoiceItemWeaponInfoList = new List<InvoiceItemWeaponInfo>();
            // Weapon info is collected the same way: items with a null WeaponInfo add no rows.
            invoice.Items.ForEach(x => x.WeaponInfo?.ForEach(y => InvoiceItemWeaponInfoList.Add(y)));
            DataTable invoiceItemWeaponInfoParameter = this.CreateInvoiceItemWeaponInfoParameter(InvoiceItemWeaponInfoList);

            List<InvoiceItemImport> InvoiceItemImportList = new List<InvoiceItemImport>();
            // Each item can carry several import records, and all of them go into one list. The
            // same ItemImport lists are walked again in the next step to collect their additions.
            invoice.Items.ForEach(x => x.ItemImport?.ForEach(y => InvoiceItemImportList.Add(y)));
            DataTable invoiceItemImportParameter = this.CreateInvoiceItemImportParameter(InvoiceItemImportList);

            List<InvoiceItemImportAddition> InvoiceItemImportAddition = new List<InvoiceItemImportAddition>();
            // Two levels are flattened here, with a null at either level skipped. Example: item A
            // has two imports with 1 and 3 additions, and item B has ItemImport null. That gives 4
            // addition rows, A's first import's addition first.
            invoice.Items.ForEach(x => x.ItemImport?.ForEach(y=> y.Additions?.ForEach(z=> InvoiceItemImportAddition.Add(z))));
            DataTable invoiceItemImportAdditionsParameter = this.CreateInvoiceItemImportAdditionsParameter(InvoiceItemImportAddition);

            List<InvoiceItemVehicleInfo> invoiceItemVehicleInfoList = new List<InvoiceItemVehicleInfo>();
            // VehicleInfo is a single object, not a list, so each item adds at most one row. The
            // return only ends the lambda for that item, and ForEach then moves on to the next
            // one.
            invoice.Items.ForEach(x => { if (x.VehicleInfo == null) return; invoiceItemVehicleInfoList.Add(x.VehicleInfo); });
            DataTable invoiceItemVehicleInfoParameter = this.CreateInvoiceItemVehicleInfoParameter(invoiceItemVehicleInfoList);

            // The payment table is always sent below. The duplicate table is sent only when it has
            // at least one row.
            DataTable invoicePaymentListParameter = this.CreateInvoicePaymentListParameter(invoice.Payments);
            DataTable invoiceDuplicateListParameter = this.CreateInvoiceDuplicateListParameter(invoice.Duplicates);


            // These five carrier collections, and ContainerDetails below, are read through
            // InvoiceCarrier here with no null check, so a carrier object must be present by this
            // point.
            DataTable collectionOrderListParameter = CreateCollectionOrderListParameter(invoice.InvoiceCarrier.CollectionOrderList); 
            DataTable invoiceHandlingInformationListParameter = CreateInvoiceHandlingInformationListParameter(invoice.InvoiceCarrier.HandlingInformation);
            DataTable invoiceDangerousItemListParameter = CreateInvoiceDangerousItemListParameter(invoice.InvoiceCarrier.InvoiceDangerousItem);
            DataTable railwayInvolvedInformationListParameter = CreateRailwayInvolvedInformationListParameter(invoice.InvoiceCarrier.RailwayInvolvedList);
            DataTable invoiceFerryListParameter = CreateInvoiceFerryListParameter(invoice.InvoiceCarrier.FerryList);
            // The seal and waterway tables start as empty tables. This way the Rows.Count checks
            // further down still work if the container helper leaves them unchanged.
            DataTable invoiceSealListParameter = new DataTable();
            DataTable invoiceWaterwayInformationParameter = new DataTable();
            // The seal and waterway tables are passed by ref, so the container helper can replace
            // or fill them while it builds the container table. This is the only place they are
            // produced.
            DataTable invoiceContainerDetailListParameter = CreateInvoiceContainerDetailListParameter(invoice.InvoiceCarrier.ContainerDetails, ref invoiceSealListParameter, ref invoiceWaterwayInformationParameter);
            DataTable refInvoiceInformationListParameter = this.CreateRefInvoiceInformationListParameter(invoice.RefInvoiceInformationList);

            // DynamicParameters keys values by name, so adding an existing name again replaces the
            // earlier value instead of sending a second one. That is why the carrier's fields
            // below use names distinct from the recipient's.
            var p = new DynamicParameters();
            // The install ID comes from the class's installAttributes, not from the invoice, and
            // is sent for every insert.
            p.Add("installID", installAttributes.ClientId);
            p.Add("InvoiceNumber", invoice.InvoiceNumber);
            p.Add("InvoiceSerie", invoice.InvoiceSerie);
            p.Add("OriginID", invoice.OriginID);
            p.Add("OriginKey", invoice.OriginKey);
            p.Add("IssueDate", invoice.IssueDate);
            p.Add("InputOutputDate", invoice.InputOutputDate);
            p.Add("UseInputOutputHour", invoice.UseInputOutputHour);
            p.Add("CorrectionDate", invoice.CorrectionDate);
            p.Add("Correction", invoice.Correction);
            p.Add("Total", invoice.Total);
            p.Add("ProductTotal", invoice.ProductTotal);
            p.Add("ServiceTotal", invoice.ServiceTotal);
            p.Add("Discount", invoice.Discount);
            p.Add("Shipping", invoice.Shipping);
            p.Add("GeneralTaxes", invoice.GeneralTaxes);
            p.Add("Insurance", invoice.Insurance);
            p.Add("Deduction", invoice.Deduction);
            p.Add("FederalTax", invoice.FederalTax);
            p.Add("ImportTax", invoice.ImportTax);
            p.Add("StateTax", invoice.StateTax);
            p.Add("MunicipalTax", invoice.MunicipalTax);
            p.Add("TotalTax", invoice.TotalTax);
            // The ID fields for the person and the three addresses are sent here even when the
            // matching objects are null. Their detail fields are added further down only when the
            // objects exist.
            p.Add("PersonInvoiceID", invoice.PersonInvoiceID);
            p.Add("BillingAddressID", invoice.BillingAddressID);
            p.Add("PickupAddressID", invoice.PickupAddressID);
            p.Add("DeliveryAddressID", invoice.DeliveryAddressID);
            // Both documents go through the same RemoveSpecialCharacters then RemoveSpaces chain
            // used for the other CNPJ/CPF values below.
            p.Add("RemoveCnpjCpf", invoice.RemoveCnpjCpf.RemoveSpecialCharacters().RemoveSpaces());
            p.Add("DeliveryCnpjCpf", invoice.DeliveryCnpjCpf.RemoveSpecialCharacters().RemoveSpaces());
            p.Add("CompanyCrt", invoice.CompanyCrt);
            p.Add("InvoiceModel", invoice.InvoiceModel);
            p.Add("PrintOrientationID", invoice.PrintOrientationID);
            p.Add("CancelDate", invoice.CancelDate);
            p.Add("OperationTypeID", invoice.OperationTypeID);
            p.Add("OperationTypeCode", invoice.OperationTypeCode);
            p.Add("TransactionNatureID", invoice.TransactionNatureID);
            p.Add("DefaultCfopID", invoice.DefaultCfopID);
            p.Add("IsConsumer", invoice.IsConsumer);
            p.Add("IsSubcontractCTe", invoice.IsSubcontractCTe);
            // A null OfflineID and an empty one are treated alike: in both cases no OfflineID
            // parameter is sent at all, rather than one holding null.
            if (! string.IsNullOrEmpty(invoice.OfflineID))
                p.Add("OfflineID", invoice.OfflineID);
            // IsImported and InRecovery are nullable. When a value is missing the parameter is
            // left out, unlike the flags further down that send false in place of null.
            if ( invoice.IsImported.HasValue )
                p.Add("IsImported", invoice.IsImported);
            if (invoice.InRecovery.HasValue)
                p.Add("InRecovery", invoice.InRecovery);
            p.Add("ReturnAccessKey", invoice.ReturnAccessKey);
            p.Add("TargetIssueCode", invoice.TargetIssueCode);
            p.Add("CompanyActivityCodeID", invoice.CompanyActivityCodeID);
            p.Add("CompanyActivityCode", invoice.CompanyActivityCode);
            p.Add("IbptSource", invoice.IbptSource);
            p.Add("AdditionalInformation", invoice.AdditionalInformation);
            p.Add("AdditionalInformationTax", invoice.AdditionalInformationTax);
            // The contingency date and reason are checked separately, so either one can be sent
            // without the other.
            if (invoice.ContingencyDate.HasValue)
                p.Add("ContingencyDate", invoice.ContingencyDate);
            if (!string.IsNullOrEmpty(invoice.ContingencyReason))
                p.Add("ContingencyReason", invoice.ContingencyReason);
            p.Add("Danfe", invoice.Danfe);
            p.Add("QRCode", invoice.QRCode);
            p.Add("XmlUrl", invoice.XmlUrl);
            p.Add("ReferenceXmlUrl", invoice.ReferenceXmlUrl);
            p.Add("CancelXmlUrl", invoice.CancelXmlUrl);
            p.Add("Protocol", invoice.Protocol);
            p.Add("ProtocolXmlUrl", invoice.ProtocolXmlUrl);
            p.Add("CancelProtocol", invoice.CancelProtocol);
            p.Add("CancelProtocolXmlUrl", invoice.CancelProtocolXmlUrl);
            p.Add("CorrectionProtocol", invoice.CorrectionProtocol);
            p.Add("CorrectionProtocolXmlUrl", invoice.CorrectionProtocolXmlUrl);
            p.Add("CorrectionXmlUrl", invoice.CorrectionXmlUrl);
            p.Add("CorrectionSequence", invoice.CorrectionSequence);
            p.Add("InvoiceConsumerPresenceCode", invoice.InvoiceConsumerPresenceCode);
            p.Add("IntermediaryCode", invoice.IntermediaryCode);
            p.Add("IntermediaryCNPJ", invoice.IntermediaryCNPJ);
            p.Add("IntermediaryIdentification", invoice.IntermediaryIdentification);

            // Dados do destinatario
            if (invoice.PersonInvoice != null)
            {
                // Recipient fields are sent only when PersonInvoice is set. Each text document
                // value is stripped of special characters and spaces before it is stored.
                p.Add("OfficialName", invoice.PersonInvoice.OfficialName);
                p.Add("PersonEntityType", invoice.PersonInvoice.PersonEntityType);
                p.Add("Cnpj", invoice.PersonInvoice.Cnpj.RemoveSpecialCharacters().RemoveSpaces());
                p.Add("Cpf", invoice.PersonInvoice.Cpf.RemoveSpecialCharacters().RemoveSpaces());
                p.Add("Phone", invoice.PersonInvoice.Phone.RemoveSpecialCharacters().RemoveSpaces());
                // Ie and Im also pass through GetNumericCharacters, a stricter chain than the one
                // used for Cnpj, Cpf and Phone.
                p.Add("Ie", invoice.PersonInvoice.Ie.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
                // The bool is converted to 1 or 0 by hand, so an int value is sent instead of a
                // bool.
                p.Add("IsClient", invoice.PersonInvoice.IsClient ? 1 : 0);
                p.Add("IcmsContributorTypeID", invoice.PersonInvoice.IcmsContributorTypeID);
                p.Add("FiscalRecipientEmail", invoice.PersonInvoice.FiscalRecipientEmail);
                p.Add("Im", invoice.PersonInvoice.Im.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
            }

            // Endereco de cobranca do destinatario
            if (invoice.BillingAddress != null)
            {
                // Billing address fields go out under a Billing prefix so they can share one
                // parameter set with the consignor, pickup, delivery, carrier and company address
                // fields without name clashes.
                p.Add("BillingAddress", invoice.BillingAddress.Address);
                p.Add("BillingNumber", invoice.BillingAddress.Number);
                p.Add("BillingComplement", invoice.BillingAddress.Complement);
                p.Add("BillingDistrict", invoice.BillingAddress.District);
                p.Add("BillingCityIbgeCode", invoice.BillingAddress.CityIbgeCode);
                p.Add("BillingCity", invoice.BillingAddress.City);
                p.Add("BillingState", invoice.BillingAddress.State);
                // The zip code is cleaned by RemoveSpecialCharacters, then RemoveSpaces, and
                // finally by Application.OnlyNumbers. The pickup, delivery, consignor and carrier
                // zip codes go through the same chain.
                p.Add("BillingZipcode", Application.OnlyNumbers(invoice.BillingAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                p.Add("BillingCountry", invoice.BillingAddress.Country);
                // GetValueOrDefault turns a null IsProvisionStart into false, so this flag is
                // always sent when the billing address exists. Only the billing, delivery and
                // company addresses send this flag.
                p.Add("BillingIsProvisionStart", invoice.BillingAddress.IsProvisionStart.GetValueOrDefault());
            }

            // Dados do remetente
            if (invoice.ConsignorInvoice != null)
            {
                p.Add("ConsignorOfficialName", invoice.ConsignorInvoice.OfficialName);
                p.Add("ConsignorPersonEntityType", invoice.ConsignorInvoice.PersonEntityType);
                // The consignor's CNPJ/CPF parameter is filled from Cnpj when present, otherwise
                // from Cpf.
                p.Add("ConsignorCnpjCpf", (string.IsNullOrEmpty(invoice.ConsignorInvoice.Cnpj) ? invoice.ConsignorInvoice.Cpf : invoice.ConsignorInvoice.Cnpj).RemoveSpecialCharacters().RemoveSpaces());
                p.Add("ConsignorPhone", invoice.ConsignorInvoice.Phone.RemoveSpecialCharacters().RemoveSpaces());
                p.Add("ConsignorIe", invoice.ConsignorInvoice.Ie.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
                p.Add("ConsignorFiscalRecipientEmail", invoice.ConsignorInvoice.FiscalRecipientEmail);
                // ConsignorInvoiceID comes from the consignor's PersonInvoiceID.
                // ConsignorAddressID is read from the invoice itself, but it is still sent only
                // inside this block, when a consignor exists.
                p.Add("ConsignorInvoiceID", invoice.ConsignorInvoice.PersonInvoiceID);
                p.Add("ConsignorAddressID", invoice.ConsignorAddressID);
            }

            // Endereco do remetente
            if (invoice.ConsignorAddress != null)
            {
                // The consignor address is checked on its own, so its fields can be sent even when
                // ConsignorInvoice is null, and the reverse also holds.
                p.Add("ConsignorAddress", invoice.ConsignorAddress.Address);
                p.Add("ConsignorNumber", invoice.ConsignorAddress.Number);
                p.Add("ConsignorComplement", invoice.ConsignorAddress.Complement);
                p.Add("ConsignorDistrict", invoice.ConsignorAddress.District);
                p.Add("ConsignorCityIbgeCode", invoice.ConsignorAddress.CityIbgeCode);
                p.Add("ConsignorCity", invoice.ConsignorAddress.City);
                p.Add("ConsignorState", invoice.ConsignorAddress.State);
                p.Add("ConsignorZipcode", Application.OnlyNumbers(invoice.ConsignorAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                p.Add("ConsignorCountry", invoice.ConsignorAddress.Country);
            }

            // Endereco de Coleta
            if (invoice.PickupAddress != null)
            {
                // The pickup address sends no country and no IsProvisionStart, unlike the billing
                // and delivery addresses.
                p.Add("PickupAddress", invoice.PickupAddress.Address);
                p.Add("PickupNumber", invoice.PickupAddress.Number);
                p.Add("PickupComplement", invoice.PickupAddress.Complement);
                p.Add("PickupDistrict", invoice.PickupAddress.District);
                p.Add("PickupCityIbgeCode", invoice.PickupAddress.CityIbgeCode);
                p.Add("PickupCity", invoice.PickupAddress.City);
                p.Add("PickupState", invoice.PickupAddress.State);
                p.Add("PickupZipcode", Application.OnlyNumbers( invoice.PickupAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
            }

            // Endereco de Entrega
            if (invoice.DeliveryAddress != null)
            {
                // Delivery mirrors billing, including IsProvisionStart with null sent as false.
                p.Add("DeliveryAddress", invoice.DeliveryAddress.Address);
                p.Add("DeliveryNumber", invoice.DeliveryAddress.Number);
                p.Add("DeliveryComplement", invoice.DeliveryAddress.Complement);
                p.Add("DeliveryDistrict", invoice.DeliveryAddress.District);
                p.Add("DeliveryCityIbgeCode", invoice.DeliveryAddress.CityIbgeCode);
                p.Add("DeliveryCity", invoice.DeliveryAddress.City);
                p.Add("DeliveryState", invoice.DeliveryAddress.State);
                p.Add("DeliveryZipcode", Application.OnlyNumbers(invoice.DeliveryAddress.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                p.Add("DeliveryIsProvisionStart", invoice.DeliveryAddress.IsProvisionStart.GetValueOrDefault());
            }

            // Dados da nota fiscal de frete
            if (invoice.InvoiceCarrier != null)
            {
                // Carrier scalar fields are sent whenever a carrier object exists. Fields that are
                // always present come first, and the optional ones follow further down.
                p.Add("VehiclePlate", invoice.InvoiceCarrier.VehiclePlate);
                p.Add("AnttCode", invoice.InvoiceCarrier.AnttCode);
                p.Add("VolumeType", invoice.InvoiceCarrier.VolumeType);
                p.Add("VolumeNumber", invoice.InvoiceCarrier.VolumeNumber);
                p.Add("VolumeMark", invoice.InvoiceCarrier.VolumeMark);
                p.Add("VolumeAmount", invoice.InvoiceCarrier.VolumeAmount);
                p.Add("MeasureTypeID", invoice.InvoiceCarrier.MeasureTypeID);
                p.Add("NetWeight", invoice.InvoiceCarrier.NetWeight);
                p.Add("GrossWeight", invoice.InvoiceCarrier.GrossWeight);
                p.Add("ShippingTypeID", invoice.InvoiceCarrier.ShippingTypeID);
                p.Add("ShippingTypeCode", invoice.InvoiceCarrier.ShippingTypeCode);
                // The carrier's document value is stripped the same way as the recipient's, but it
                // is sent as a single CnpjCpf value.
                p.Add("CnpjCpf", invoice.InvoiceCarrier.CnpjCpf.RemoveSpecialCharacters().RemoveSpaces());
                p.Add("Name", invoice.InvoiceCarrier.Name);
                // The carrier's Ie is sent as TransportIe so it does not overwrite the recipient's
                // Ie parameter. Name, Address, City, State and Zipcode have no prefix, and they
                // are the only parameters with those names.
                p.Add("TransportIe", invoice.InvoiceCarrier.Ie);
                p.Add("Address", invoice.InvoiceCarrier.Address);
                p.Add("City", invoice.InvoiceCarrier.City);
                p.Add("State", invoice.InvoiceCarrier.State);
                p.Add("Zipcode", Application.OnlyNumbers(invoice.InvoiceCarrier.Zipcode.RemoveSpecialCharacters().RemoveSpaces()));
                p.Add("VehicleState", invoice.InvoiceCarrier.VehicleState);

                // From here on, carrier values are sent only when they hold something. Nullable
                // values must have HasValue, and strings must be neither null nor empty, so an
                // empty string leaves its parameter out.
                if (invoice.InvoiceCarrier.ExpectedDeliveryDate.HasValue)
                    p.Add("ExpectedDeliveryDate", invoice.InvoiceCarrier.ExpectedDeliveryDate);
                if (invoice.InvoiceCarrier.FareClassID.HasValue)
                    p.Add("FareClassID", invoice.InvoiceCarrier.FareClassID);
                if (invoice.InvoiceCarrier.FareValue.HasValue)
                    p.Add("FareValue", invoice.InvoiceCarrier.FareValue);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.DraftNumber))
                    p.Add("DraftNumber", invoice.InvoiceCarrier.DraftNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.OperationNumber))
                    p.Add("OperationNumber", invoice.InvoiceCarrier.OperationNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.FareCode))
                    p.Add("FareCode", invoice.InvoiceCarrier.FareCode);
                if (invoice.InvoiceCarrier.TrafficTypeID.HasValue)
                    p.Add("TrafficTypeID", invoice.InvoiceCarrier.TrafficTypeID);
                if (invoice.InvoiceCarrier.BillingResponsibleID.HasValue)
                    p.Add("BillingResponsibleID", invoice.InvoiceCarrier.BillingResponsibleID);
                if (invoice.InvoiceCarrier.IssuerRailway.HasValue)
                    p.Add("IssuerRailway", invoice.InvoiceCarrier.IssuerRailway);
                if (invoice.InvoiceCarrier.MutualTrafficFreightValue.HasValue)
                    p.Add("MutualTrafficFreightValue", invoice.InvoiceCarrier.MutualTrafficFreightValue);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.DanfeCTeOrigin))
                    p.Add("DanfeCTeOrigin", invoice.InvoiceCarrier.DanfeCTeOrigin);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.RailwayFlow))
                    p.Add("RailwayFlow", invoice.InvoiceCarrier.RailwayFlow);
                if (invoice.InvoiceCarrier.InstallmentAFRMM.HasValue)
                    p.Add("InstallmentAFRMM", invoice.InvoiceCarrier.InstallmentAFRMM);
                if (invoice.InvoiceCarrier.AdditionalShipping.HasValue)
                    p.Add("AdditionalShipping", invoice.InvoiceCarrier.AdditionalShipping);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.ShipIdentification))
                    p.Add("ShipIdentification", invoice.InvoiceCarrier.ShipIdentification);
                if (invoice.InvoiceCarrier.TripNumber.HasValue)
                    p.Add("TripNumber", invoice.InvoiceCarrier.TripNumber);
                if (invoice.InvoiceCarrier.TripDirectionID.HasValue)
                    p.Add("TripDirectionID", invoice.InvoiceCarrier.TripDirectionID);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.ShipIrin))
                    p.Add("ShipIrin", invoice.InvoiceCarrier.ShipIrin);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.OperatorCertificateNumber))
                    p.Add("OperatorCertificateNumber", invoice.InvoiceCarrier.OperatorCertificateNumber);
                if (invoice.InvoiceCarrier.TradableIndicatorID.HasValue)
                    p.Add("TradableIndicatorID", invoice.InvoiceCarrier.TradableIndicatorID);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.InsurerName))
                    p.Add("InsurerName", invoice.InvoiceCarrier.InsurerName);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.InsurerCNPJ))
                    p.Add("InsurerCNPJ", invoice.InvoiceCarrier.InsurerCNPJ);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.PolicyNumber))
                    p.Add("PolicyNumber", invoice.InvoiceCarrier.PolicyNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.RegistrationNumber))
                    p.Add("RegistrationNumber", invoice.InvoiceCarrier.RegistrationNumber);
                if (!string.IsNullOrEmpty(invoice.InvoiceCarrier.MultimodalAccessKey))
                    p.Add("MultimodalAccessKey", invoice.InvoiceCarrier.MultimodalAccessKey);
                if (invoice.InvoiceCarrier.isMultimodalCte.HasValue)
                    p.Add("isMultimodalCte", invoice.InvoiceCarrier.isMultimodalCte);
            }

            // Dados da empresa dona da nota fiscal
            p.Add("CompanyID", 1);
            // The company name fields are sent as they are. The document and contact fields below
            // are cleaned and, except for Im, converted to numbers.
            p.Add("CompanyOfficialName", invoice.Company.OfficialName);
            p.Add("CompanyAlternativeName", invoice.Company.AlternativeName);
            // The CNPJ is tried first. Its cleaned digits go to ToInt64Nullable, and if that gives
            // no value the CPF digits are parsed instead. If neither parses, CompanyCnpjCpf is
            // sent as null.
            long? companyCnpjCpf = RalsaZo.Library.Parser.ToInt64Nullable(invoice.Company.Cnpj.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
            if (!companyCnpjCpf.HasValue)
                companyCnpjCpf = RalsaZo.Library.Parser.ToInt64Nullable(invoice.Company.Cpf.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters());
            p.Add("CompanyCnpjCpf", companyCnpjCpf);
            // Phone and Ie are sent as nullable longs built from their cleaned digits. CompanyIm,
            // by contrast, stays a string.
            p.Add("CompanyPhone", RalsaZo.Library.Parser.ToInt64Nullable(invoice.Company.Phone.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters()));
            p.Add("CompanyIe", RalsaZo.Library.Parser.ToInt64Nullable(invoice.Company.Ie.RemoveSpecialCharacters().RemoveSpaces().GetNumericCharacters()));
            p.Add("CompanyIm", invoice.Company.Im.RemoveSpecialCharacters().RemoveSpaces());
            p.Add("CompanyEmail", invoice.Company.Email);
            // The company address comes from CompanyFatAddress, whose field names (StreetName,
            // Quarter, StateUF) differ from those of the other address objects, and it adds Bacen
            // and state IBGE codes.
            p.Add("CompanyStreetName", invoice.CompanyFatAddress.StreetName);
            p.Add("CompanyStreetNumber", invoice.CompanyFatAddress.StreetNumber);
            p.Add("CompanyAddressComplement", invoice.CompanyFatAddress.AddressComplement);
            p.Add("CompanyQuarter", invoice.CompanyFatAddress.Quarter);
            p.Add("CompanyCityIbgeCode", invoice.CompanyFatAddress.CityIbgeCode);
            p.Add("CompanyCity", invoice.CompanyFatAddress.City);
            p.Add("CompanyStateUF", invoice.CompanyFatAddress.StateUF);
            // Only RemoveSpecialCharacters is applied to the company zip code. It does not pass
            // through the RemoveSpaces and OnlyNumbers steps used for the other zip codes.
            p.Add("CompanyZipCode", invoice.CompanyFatAddress.ZipCode.RemoveSpecialCharacters());
            p.Add("CompanyCountry", invoice.CompanyFatAddress.Country);
            p.Add("CompanyCountryBacenCode", invoice.CompanyFatAddress.CountryBacenCode);
            p.Add("CompanyStateIbgeCode", invoice.CompanyFatAddress.StateIbgeCode);
            p.Add("CompanyIsProvisionStart", invoice.CompanyFatAddress.IsProvisionStart.GetValueOrDefault());
            
            // The eight item-level tables are always sent, even when empty. Each is wrapped with a
            // SQL Server table type name, and the DataTable's columns must line up with that
            // type's columns for the call to succeed.
            p.Add("InvoiceItemList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemListParameter, "dbo.InvoiceItemTableType"));
            p.Add("InvoiceItemTaxList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemTaxListParameter, "dbo.InvoiceItemTaxTableType"));
            p.Add("InvoicePaymentList", RalsaZo.Utils.Database.GetTableValueParameter(invoicePaymentListParameter, "dbo.InvoicePaymentTableType"));
            p.Add("InvoiceItemBatchInfo", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemBatchInfoParameter, "dbo.InvoiceItemBatchInfoTableType"));
            p.Add("InvoiceItemWeaponInfo", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemWeaponInfoParameter, "dbo.InvoiceItemWeaponInfoTableType"));
            p.Add("InvoiceItemImport", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemImportParameter, "dbo.InvoiceItemImportTableType"));
            p.Add("InvoiceItemVehicleInfo", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemVehicleInfoParameter, "dbo.InvoiceItemVehicleInfoTableType"));
            p.Add("InvoiceItemImportAddition", RalsaZo.Utils.Database.GetTableValueParameter(invoiceItemImportAdditionsParameter, "dbo.InvoiceItemImportAdditionTableType"));
            
            // The remaining tables are sent only when they have rows. For example, an invoice with
            // no ferries sends no InvoiceFerryList parameter at all.
            if (collectionOrderListParameter.Rows.Count > 0)
                p.Add("InvoiceCollectionOrdersList", RalsaZo.Utils.Database.GetTableValueParameter(collectionOrderListParameter, "dbo.InvoiceCollectionOrdersTableType"));
            if (invoiceHandlingInformationListParameter.Rows.Count > 0)
                p.Add("InvoiceHandlingInformationsList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceHandlingInformationListParameter, "dbo.InvoiceHandlingInformationTableType"));
            if (invoiceDangerousItemListParameter.Rows.Count > 0)
                p.Add("InvoiceDangerousItemsList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceDangerousItemListParameter, "dbo.InvoiceDangerousItemTableType"));
            if (railwayInvolvedInformationListParameter.Rows.Count > 0)
                p.Add("InvoiceRailwayInvolvedList", RalsaZo.Utils.Database.GetTableValueParameter(railwayInvolvedInformationListParameter, "dbo.InvoiceRailwayInvolvedTableType"));
            if (invoiceFerryListParameter.Rows.Count > 0)
                p.Add("InvoiceFerryList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceFerryListParameter, "dbo.InvoiceFerryTableType"));
            // The seal and waterway tables are the ones filled through ref by the container
            // helper. Their own checks here mean either can be left out on its own.
            if (invoiceSealListParameter.Rows.Count > 0)
                p.Add("InvoiceSealList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceSealListParameter, "dbo.InvoiceSealTableType"));
            if (invoiceWaterwayInformationParameter.Rows.Count > 0)
                p.Add("InvoiceWaterwayInformationList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceWaterwayInformationParameter, "dbo.InvoiceWaterwayInformationTableType"));
            if (invoiceContainerDetailListParameter.Rows.Count > 0)
                p.Add("InvoiceContainerDetailList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceContainerDetailListParameter, "dbo.InvoiceContainerDetailTableType"));
            if (invoiceDuplicateListParameter.Rows.Count > 0)
                p.Add("InvoiceDuplicateList", RalsaZo.Utils.Database.GetTableValueParameter(invoiceDuplicateListParameter, "dbo.InvoiceDuplicateTableType"));
            if (refInvoiceInformationListParameter.Rows.Count > 0)
                p.Add("RefInvoiceInformationList", RalsaZo.Utils.Database.GetTableValueParameter(refInvoiceInformationListParameter, "dbo.RefInvoiceInformationTableType"));

            // The export fields are sent as they are, even when null.
            p.Add("IsExterior", invoice.IsExterior);
            p.Add("ExportLeavingUF", invoice.ExportLeavingUF);
            p.Add("ExportLeavingLocal", invoice.ExportLeavingLocal);
            p.Add("ExportShippingPlace", invoice.ExportShippingPlace);
            // These nullable flags are always sent, with null mapped to false by
            // GetValueOrDefault.
            p.Add("InHomologation", invoice.InHomologation.GetValueOrDefault());
            p.Add("IsGlobalizedCTe", invoice.IsGlobalizedCTe.GetValueOrDefault());
            p.Add("IsMultipleRecipients", invoice.IsMultipleRecipients.GetValueOrDefault());
            p.Add("IsMultipleSenders", invoice.IsMultipleSenders.GetValueOrDefault());

            // The flag and its access key are sent together, only when the flag has a value.
            // GetValueOrDefault here always returns that value.
            if (invoice.IsSubstitutionCTe.HasValue)
            {
                p.Add("IsSubstitutionCTe", invoice.IsSubstitutionCTe.GetValueOrDefault());
                p.Add("SubstitutionAccessKey", invoice.SubstitutionAccessKey);
            }
            // Complementary CTe follows the same rule: both parameters are sent, or neither is.
            if (invoice.IsComplementaryCTe.HasValue)
            {
                 p.Add("IsComplementaryCTe", invoice.IsComplementaryCTe.GetValueOrDefault());
                 p.Add("ComplementaryCTeAccessKey", invoice.ComplementaryCTeAccessKey);
            }
            // For a nullable value, != null is the same as HasValue. Value then sends the
            // unwrapped number.
            if (invoice.TakenInvoiceID != null)
                 p.Add("TakenInvoiceID", invoice.TakenInvoiceID.Value);
            // The import customs expenses and IOF values are each added only when not null.
            if (invoice.ImportCustomsExpenses != null)
                 p.Add("ImportCustomsExpenses", invoice.ImportCustomsExpenses);
            if (invoice.ImportIOF != null)
                 p.Add("ImportIOF", invoice.ImportIOF);

            // Retorna o ID da nota fiscal
            invoice.InvoiceID = RalsaZo.Utils.Database.ExecuteScalar("InvoiceInsert", p, logger);

        }
    }
}
