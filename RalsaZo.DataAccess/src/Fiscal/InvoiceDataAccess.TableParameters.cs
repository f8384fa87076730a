/*
 * Turns invoice data into stored-procedure parameters. The two public methods fill Dapper
 * DynamicParameters and call the Database helper with the class's installAttributes and logger.
 * The ID that InsertInvoiceDisabling returns is the kind of value InsertInvoiceDisablingControl
 * takes as invoiceDisablingID. The private builders each declare the columns of a DataTable for
 * one kind of invoice child, then add one row per list element, with the values given in column
 * order. Several child tables carry InvoiceItemID, TempID or ItemImportTempID columns that relate
 * their rows to item or import rows. A null or empty list that reaches a builder's row loop yields
 * a table with columns and no rows.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using Dapper;
using System.Data;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Fiscal
{
    /// <summary>
    /// Classe de acesso a dados de Nota Fiscal
    /// </summary>
    public partial class InvoiceDataAccess
    {
        /// <summary>
        /// Insere no banco de dados a inutilização de numeração.
        /// </summary>
        /// <param name="skipNumber">Numeração que deseja-se inutilizar.</param>
        /// <returns>Retorna o ID da sequência de inutilização.</returns>
        public int InsertInvoiceDisabling(FiscalSkipnumber skipNumber)
        {
            // DynamicParameters carries each value under a name. Unlike the DataTable rows built
            // further down, the order of these Add calls does not decide where a value goes.
            var param = new DynamicParameters();
            // installAttributes.ClientId is instance state read by both insert methods and sent as
            // installID.
            param.Add("installID", installAttributes.ClientId);
            // StartingNumber and EndingNumber give the range of numbers to disable. Serie,
            // InvoiceModel and Year from the same skipNumber are sent with them under the names
            // InvoiceSerie, InvoiceModelID and Year.
            param.Add("StartingNumber", skipNumber.StartingNumber);
            param.Add("EndingNumber", skipNumber.EndingNumber);
            param.Add("InvoiceSerie", skipNumber.Serie);
            param.Add("InvoiceModelID", skipNumber.InvoiceModel);
            param.Add("Year", skipNumber.Year);
            // The disabling date is not taken from skipNumber. It is stamped with DateTime.Now,
            // the local clock at the moment the parameters are built.
            param.Add("DisablingDate", DateTime.Now);
            // A null or empty Justification is sent as an empty string, so this parameter never
            // carries a null.
            param.Add("Justification", string.IsNullOrEmpty(skipNumber.Justification) ? string.Empty : skipNumber.Justification);

            // The scalar result of InvoiceDisablingInsert is returned as the disabling ID. That
            // value is what InsertInvoiceDisablingControl expects as its invoiceDisablingID.
            return Database.ExecuteScalar("InvoiceDisablingInsert", param, logger);
        }

        /// <summary>
        /// insere controle da inutilização.
        /// </summary>
        /// <param name="invoiceDisablingID">ID da inutilização.</param>
        /// <param name="dsProtocol">Protocolo da inutilização.</param>
        /// <param name="dtDisabling">Data da inuilização.</param>
        /// <param name="sendStatusID">Status do Envio.</param>
        /// <param name="wsResponse">Resposta do Envio.</param>
        /// <param name="dtCertificateValidity">Data de validade do Certificado.</param>
        /// <param name="certificateType">Tipo do Certificado.</param>
        /// <param name="certificateSubject">Assunto do Certificado.</param>
        /// <param name="certificateIssuer">Emissor do certificado.</param>
        /// <param name="xml_send_url">Caminho do arquivo XML de envio.</param>
        /// <param name="xml_receive_url">Caminho do arquivo XML retorno.</param>
        public void InsertInvoiceDisablingControl(int invoiceDisablingID, string dsProtocol, DateTime dtDisabling, int sendStatusID, string wsResponse,
            DateTime? dtCertificateValidity, string certificateType, string certificateSubject, string certificateIssuer, string xml_send_url, string xml_receive_url)
        {

            // Records the outcome of a disabling request against a disabling ID, such as the one
            // InsertInvoiceDisabling returns.
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("InvoiceDisablingID", invoiceDisablingID);
            // Only DsProtocol is turned from null into an empty string. WsResponse, the
            // certificate type, subject and issuer, and both XML paths are sent as given, null
            // included. CertificateValidity is sent as null when dtCertificateValidity has no
            // value.
            param.Add("DsProtocol", string.IsNullOrEmpty(dsProtocol) ? string.Empty : dsProtocol);
            param.Add("DtDisabling", dtDisabling);
            param.Add("SendStatusID", sendStatusID);
            param.Add("WsResponse", wsResponse);
            param.Add("CertificateValidity", dtCertificateValidity);
            param.Add("CertificateType", certificateType);
            param.Add("CertificateSubject", certificateSubject);
            param.Add("CertificateIssuer", certificateIssuer);
            param.Add("XmlUrlSend", xml_send_url);
            param.Add("XmlUrlreceive", xml_receive_url);

            // Unlike InsertInvoiceDisabling, this call returns nothing and passes 180 as an extra
            // argument to Database.Execute.
            Database.Execute("InvoiceDisablingControlInsert", param, logger, 180);
        }

        /// <summary>
        /// Método criado pra criar o DataTable dos Itens a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="items">Lista os itens para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable.</returns>
        private DataTable CreateInvoiceItemListParameter(List<InvoiceItem> items)
        {
            // Rows are built from a copy sorted by Order, so the table follows each item's Order
            // and not the caller's list order. For example, items with Order 3, 1 and 2 become
            // rows 1, 2, 3. OrderBy is stable, so items with equal Order keep their relative
            // order. The reassignment changes only the local reference, and the caller's list
            // stays unsorted.
            items = items.OrderBy(x => x.Order).ToList();

            // This column list fixes the positional layout. Each argument of the Rows.Add call
            // below fills the column at the same index. Adding, removing or moving a column here
            // needs the same change in that argument list, or values land in the wrong column or
            // fail conversion to the column type.
            var invoiceItemTable = new DataTable();
            invoiceItemTable.Columns.Add("InvoiceItemID", typeof(int));
            invoiceItemTable.Columns.Add("ItemID", typeof(int));
            invoiceItemTable.Columns.Add("Name", typeof(string));
            invoiceItemTable.Columns.Add("BarCode", typeof(string));
            invoiceItemTable.Columns.Add("GTIN", typeof(string));
            invoiceItemTable.Columns.Add("TaxItemTypeID", typeof(int));
            invoiceItemTable.Columns.Add("TaxItemTypeName", typeof(string));
            invoiceItemTable.Columns.Add("IsService", typeof(bool));
            invoiceItemTable.Columns.Add("ItemUnitID", typeof(int));
            invoiceItemTable.Columns.Add("ItemUnitName", typeof(string));
            invoiceItemTable.Columns.Add("NcmID", typeof(int));
            invoiceItemTable.Columns.Add("NcmName", typeof(string));
            invoiceItemTable.Columns.Add("TaxCfopID", typeof(int));
            invoiceItemTable.Columns.Add("TaxCfopCode", typeof(string));
            invoiceItemTable.Columns.Add("Amount", typeof(decimal));
            invoiceItemTable.Columns.Add("Value", typeof(decimal));
            invoiceItemTable.Columns.Add("Total", typeof(decimal));
            invoiceItemTable.Columns.Add("Discount", typeof(decimal));
            invoiceItemTable.Columns.Add("Shipping", typeof(decimal));
            invoiceItemTable.Columns.Add("GeneralTaxes", typeof(decimal));
            invoiceItemTable.Columns.Add("Insurance", typeof(decimal));
            invoiceItemTable.Columns.Add("FederalTax", typeof(decimal));
            invoiceItemTable.Columns.Add("ImportTax", typeof(decimal));
            invoiceItemTable.Columns.Add("StateTax", typeof(decimal));
            invoiceItemTable.Columns.Add("MunicipalTax", typeof(decimal));
            invoiceItemTable.Columns.Add("TotalTax", typeof(decimal));
            invoiceItemTable.Columns.Add("CstDigit", typeof(int));
            invoiceItemTable.Columns.Add("CestCodeID", typeof(int));
            invoiceItemTable.Columns.Add("CestCode", typeof(string));
            invoiceItemTable.Columns.Add("InvoiceItemSequencial", typeof(int));
            invoiceItemTable.Columns.Add("ItemGridID", typeof(int));
            invoiceItemTable.Columns.Add("InFragmentation", typeof(bool));
            invoiceItemTable.Columns.Add("Subtotal", typeof(float));
            invoiceItemTable.Columns.Add("ApplyDiscountPercentage", typeof(bool));
            invoiceItemTable.Columns.Add("DiscountPercentage", typeof(decimal));
            invoiceItemTable.Columns.Add("PurchaseOrderNumber", typeof(string));
            invoiceItemTable.Columns.Add("PurchaseOrderItemNumber", typeof(string));
            invoiceItemTable.Columns.Add("OriginKey", typeof(long));
            invoiceItemTable.Columns.Add("Order", typeof(int));
            invoiceItemTable.Columns.Add("TempID", typeof(int));
            invoiceItemTable.Columns.Add("IPIDev", typeof(decimal));
            invoiceItemTable.Columns.Add("QtditemIpiDev", typeof(int));
            invoiceItemTable.Columns.Add("FiscalProductCode", typeof(string));
            invoiceItemTable.Columns.Add("AnvisaCode", typeof(string));
            invoiceItemTable.Columns.Add("AnvisaExemptionMotive", typeof(string));
            invoiceItemTable.Columns.Add("MaxSaleValue", typeof(decimal));
            invoiceItemTable.Columns.Add("WeaponType", typeof(int));
            invoiceItemTable.Columns.Add("WeaponDescription", typeof(string));
            invoiceItemTable.Columns.Add("ANPProductCode", typeof(string));
            invoiceItemTable.Columns.Add("ANPProductDescription", typeof(string));
            invoiceItemTable.Columns.Add("GLPPercentage", typeof(decimal));
            invoiceItemTable.Columns.Add("NationalNaturalGasPercentage", typeof(decimal));
            invoiceItemTable.Columns.Add("ImportedNaturalGasPercentage", typeof(decimal));
            invoiceItemTable.Columns.Add("StartingValue", typeof(decimal));
            invoiceItemTable.Columns.Add("BiodieselBlend", typeof(decimal));
            invoiceItemTable.Columns.Add("AuthorizationCode", typeof(string));
            invoiceItemTable.Columns.Add("QuantityFuelBilled", typeof(decimal));
            invoiceItemTable.Columns.Add("ConsumptionUF", typeof(string));
            invoiceItemTable.Columns.Add("BenefitCode", typeof(string));
            invoiceItemTable.Columns.Add("ImportCustomsExpenses", typeof(decimal));
            invoiceItemTable.Columns.Add("ImportIOF", typeof(decimal));
            invoiceItemTable.Columns.Add("Heigth", typeof(decimal));
            invoiceItemTable.Columns.Add("Length", typeof(decimal));
            invoiceItemTable.Columns.Add("Width", typeof(decimal));
            invoiceItemTable.Columns.Add("ConstructionCode", typeof(string));
            invoiceItemTable.Columns.Add("ArtCode", typeof(string));
            invoiceItemTable.Columns.Add("CeiNumber", typeof(string));
            invoiceItemTable.Columns.Add("RegistrationCode", typeof(string));
            invoiceItemTable.Columns.Add("EncapsulationNFCode", typeof(string));

            if (items != null && items.Count > 0)
            {
                // Each item in the sorted list becomes exactly one row, so the row count equals
                // the item count.
                foreach (var item in items)
                {
                    // The Name column uses item.Name when it is not null, otherwise
                    // item.Item.Name. Either one is cut to its first 400 characters: a
                    // 450-character name keeps characters 0 to 399, and a 400-character name is
                    // unchanged. item.Item is read for BarCode and IsService, and for the fallback
                    // name, so every item needs it set. ItemUnitName gets ItemUnit.Code, or ""
                    // when ItemUnit is null. NcmName gets NcmCode. Values pair with columns by
                    // position, not by name.
                    invoiceItemTable.Rows.Add(item.InvoiceItemID, item.ItemID, item.Name == null ? item.Item.Name.Length > 400 ? item.Item.Name.Substring(0, 400) : item.Item.Name : item.Name.Length > 400 ? item.Name.Substring(0, 400) : item.Name, item.Item.BarCode, item.GTIN,
                        item.TaxItemTypeID, item.TaxItemTypeName, item.Item.IsService, item.ItemUnitID, item.ItemUnit == null ? "" : item.ItemUnit.Code, item.NcmID, item.NcmCode,
                        item.TaxCfopID, item.TaxCfopCode, item.Amount, item.Value, item.Total, item.Discount, item.Shipping, item.GeneralTaxes, item.Insurance, item.FederalTax,
                        item.ImportTax, item.StateTax, item.MunicipalTax, item.TotalTax, item.CstDigit, item.CestCodeID, item.CestCode, item.InvoiceItemSequencial, item.ItemGridID,
                        item.InFragmentation, item.Subtotal, item.ApplyDiscountPercentage, item.DiscountPercentage, item.PurchaseOrderNumber, item.PurchaseOrderItemNumber, item.OriginKey, item.Order, item.TempID, item.IPIDev,
                        item.QtditemIpiDev, item.FiscalProductCode, item.AnvisaCode, item.AnvisaExemptionMotive, item.MaxSaleValue, item.WeaponType, item.WeaponDescription,
                        item.ANPProductCode, item.ANPProductDescription, item.GLPPercentage, item.NationalNaturalGasPercentage, item.ImportedNaturalGasPercentage, item.StartingValue,
                        item.BiodieselBlend, item.AuthorizationCode, item.QuantityFuelBilled, item.ConsumptionUF, item.BenefitCode, item.ImportCustomsExpenses, item.ImportIOF,
                        item.Heigth, item.Length, item.Width, item.ConstructionCode, item.ArtCode, item.CeiNumber, item.RegistrationCode, item.EncapsulationNFCode);
                }
            }

            // An empty list gives a table with all the columns and no rows.
            return invoiceItemTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable dos Itens Tax a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="itemTaxes">Lista dos imposto dos Itens para a criação do DataTable.</param>
        /// <returns>Retorda o DataTable dos imposto dos Itens.</returns>
        private DataTable CreateInvoiceItemTaxListParameter(List<InvoiceItemTax> itemTaxes)
        {
            // Tax rows point at their item through the InvoiceItemID column and also carry TempID.
            // The list is not sorted, so rows keep the caller's order. Bases, rates and amounts
            // here use double columns, while the item table uses decimal for its money fields.
            var invoiceItemTaxTable = new DataTable();
            invoiceItemTaxTable.Columns.Add("InvoiceItemTaxID", typeof(int));
            invoiceItemTaxTable.Columns.Add("InvoiceItemID", typeof(int));
            invoiceItemTaxTable.Columns.Add("Name", typeof(string));
            invoiceItemTaxTable.Columns.Add("Cst", typeof(int));
            invoiceItemTaxTable.Columns.Add("IcmsTaxModeID", typeof(int));
            invoiceItemTaxTable.Columns.Add("IcmsSTTaxModeID", typeof(int));
            invoiceItemTaxTable.Columns.Add("Bc", typeof(double));
            invoiceItemTaxTable.Columns.Add("Aliq", typeof(double));
            invoiceItemTaxTable.Columns.Add("Tax", typeof(double));
            invoiceItemTaxTable.Columns.Add("TaxTributeID", typeof(int));
            invoiceItemTaxTable.Columns.Add("AliqCred", typeof(double));
            invoiceItemTaxTable.Columns.Add("IcmsCred", typeof(double));
            invoiceItemTaxTable.Columns.Add("ActivityCode", typeof(string));
            invoiceItemTaxTable.Columns.Add("TaxationCode", typeof(string));
            invoiceItemTaxTable.Columns.Add("FcpAliquote", typeof(double));
            invoiceItemTaxTable.Columns.Add("StateAliquote", typeof(double));
            invoiceItemTaxTable.Columns.Add("InterStateAliquote", typeof(double));
            invoiceItemTaxTable.Columns.Add("InterStatePercentage", typeof(double));
            invoiceItemTaxTable.Columns.Add("BasisDestinationCalculation", typeof(double));
            invoiceItemTaxTable.Columns.Add("Fcp", typeof(double));
            invoiceItemTaxTable.Columns.Add("SenderIcms", typeof(double));
            invoiceItemTaxTable.Columns.Add("ReceiverIcms", typeof(double));
            invoiceItemTaxTable.Columns.Add("TempID", typeof(int));
            invoiceItemTaxTable.Columns.Add("SubstituteTax", typeof(double));
            invoiceItemTaxTable.Columns.Add("FcpST", typeof(double));
            invoiceItemTaxTable.Columns.Add("BcST", typeof(double));
            invoiceItemTaxTable.Columns.Add("BcRetained", typeof(double));
            invoiceItemTaxTable.Columns.Add("TaxRetained", typeof(double));
            invoiceItemTaxTable.Columns.Add("BcSinglePhase", typeof(double));
            invoiceItemTaxTable.Columns.Add("BcSinglePhaseRetained", typeof(double));
            invoiceItemTaxTable.Columns.Add("TaxSinglePhase", typeof(double));
            invoiceItemTaxTable.Columns.Add("TaxExemptionValue", typeof(double));
            invoiceItemTaxTable.Columns.Add("ExemptionCode", typeof(int));
            invoiceItemTaxTable.Columns.Add("SubstReductionPercentual", typeof(double));
            invoiceItemTaxTable.Columns.Add("DeferralValue", typeof(double));

            // A null or empty list skips the loop, and the caller still receives a table with the
            // full 35-column shape.
            if (itemTaxes != null && itemTaxes.Count > 0)
            {
                foreach (var taxes in itemTaxes)
                {
                    // The 35 values follow the 35 columns above one to one, each property filling
                    // the column of the same name at the same index.
                    invoiceItemTaxTable.Rows.Add(taxes.InvoiceItemTaxID, taxes.InvoiceItemID, taxes.Name, taxes.Cst, taxes.IcmsTaxModeID, taxes.IcmsSTTaxModeID, taxes.Bc, taxes.Aliq, taxes.Tax,
                        taxes.TaxTributeID, taxes.AliqCred, taxes.IcmsCred, taxes.ActivityCode, taxes.TaxationCode, taxes.FcpAliquote, taxes.StateAliquote, taxes.InterStateAliquote,
                        taxes.InterStatePercentage, taxes.BasisDestinationCalculation, taxes.Fcp, taxes.SenderIcms, taxes.ReceiverIcms, taxes.TempID, taxes.SubstituteTax,
                        taxes.FcpST, taxes.BcST, taxes.BcRetained, taxes.TaxRetained, taxes.BcSinglePhase, taxes.BcSinglePhaseRetained, taxes.TaxSinglePhase, taxes.TaxExemptionValue,
                        taxes.ExemptionCode, taxes.SubstReductionPercentual, taxes.DeferralValue); ;
                }
            }

            return invoiceItemTaxTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable dos Pagamento da Invoice a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="invoicePayment">Lista dos pagamentos da Invoice para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable de pagamentos da Invoice.</returns>
        private DataTable CreateInvoicePaymentListParameter(List<InvoicePayment> invoicePayment)
        {
            // Five columns per payment, with InvoiceID tying each row to its invoice.
            var invoicePaymentTable = new DataTable();
            invoicePaymentTable.Columns.Add("InvoicePaymentID", typeof(int));
            invoicePaymentTable.Columns.Add("InvoiceID", typeof(int));
            invoicePaymentTable.Columns.Add("Name", typeof(string));
            invoicePaymentTable.Columns.Add("PaymentTypeID", typeof(int));
            invoicePaymentTable.Columns.Add("Value", typeof(double));

            // With a null or empty list the loop is skipped and an empty five-column table is
            // returned.
            if (invoicePayment != null && invoicePayment.Count > 0)
            {
                foreach (var t in invoicePayment)
                {
                    // A NaN Value is replaced by 0.0 before the row is added. For example, a
                    // payment whose Value is double.NaN is stored as 0, while negative numbers and
                    // infinities pass through unchanged.
                    invoicePaymentTable.Rows.Add(t.InvoicePaymentID, t.InvoiceID, t.Name, t.PaymentTypeID, !double.IsNaN(t.Value) ? t.Value : 0.0);
                }
            }

            return invoicePaymentTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable da duplicata da Invoice a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="invoiceDuplicate">Lista de duplicatas da Invoice para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable de duplicatas da Invoice.</returns>
        private DataTable CreateInvoiceDuplicateListParameter(List<InvoiceDuplicate> invoiceDuplicate)
        {
            // Before the table is built, duplicates with Value of zero or less, or with an
            // ExpireDate in year 1 (the year of default(DateTime), meaning the date was never
            // set), are dropped. For example, one of value 100 with an unset expiry and one of
            // value 0 are both left out, while one of value 100 with a set expiry stays. Where
            // leaves the caller's list as it was.
            if (invoiceDuplicate != null && invoiceDuplicate.Count > 0)
                invoiceDuplicate = invoiceDuplicate.Where(x => x.Value > 0 && x.ExpireDate.Year > 1).ToList();

            var invoiceDuplicateTable = new DataTable();
            invoiceDuplicateTable.Columns.Add("InvoiceDuplicateID", typeof(int));
            invoiceDuplicateTable.Columns.Add("InvoiceID", typeof(int));
            invoiceDuplicateTable.Columns.Add("Description", typeof(string));
            invoiceDuplicateTable.Columns.Add("ExpireDate", typeof(DateTime));
            invoiceDuplicateTable.Columns.Add("Value", typeof(double));

            // This second check is needed because the filter can leave an empty list. In that case
            // the table has columns and no rows.
            if (invoiceDuplicate != null && invoiceDuplicate.Count > 0)
            {
                foreach (var duplicata in invoiceDuplicate)
                {
                    // Rows keep the filtered list's order. ExpireDate fills a DateTime column and
                    // Value fills a double column.
                    invoiceDuplicateTable.Rows.Add(duplicata.InvoiceDuplicateID, duplicata.InvoiceID, duplicata.Description, duplicata.ExpireDate, duplicata.Value);
                }
            }

            return invoiceDuplicateTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable das informações de lote a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="batchInfo">Lista da informações de lote para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable das informações de lote.</returns>
        private DataTable CreateInvoiceItemBatchInfoParameter(List<InvoiceItemBatchInfo> batchInfo)
        {
            // Batch rows relate to items through InvoiceItemID and carry TempID. ManufactureDate
            // and ExpirationDate fill DateTime columns, and Amount fills a decimal column.
            var invoiceBatchInfoTable = new DataTable();
            invoiceBatchInfoTable.Columns.Add("InvoiceItemBatchInfoID", typeof(int));
            invoiceBatchInfoTable.Columns.Add("InvoiceItemID", typeof(int));
            // The column and the property it is filled from are both spelled Bacth.
            invoiceBatchInfoTable.Columns.Add("Bacth", typeof(string));
            invoiceBatchInfoTable.Columns.Add("Amount", typeof(decimal));
            invoiceBatchInfoTable.Columns.Add("ManufactureDate", typeof(DateTime));
            invoiceBatchInfoTable.Columns.Add("ExpirationDate", typeof(DateTime));
            invoiceBatchInfoTable.Columns.Add("AgregationCode", typeof(int));
            invoiceBatchInfoTable.Columns.Add("TempID", typeof(int));

            // Any() here acts on a List like the Count > 0 checks used earlier. A null list
            // returns the eight-column table with no rows.
            if (batchInfo != null && batchInfo.Any())
                foreach (var b in batchInfo)
                    invoiceBatchInfoTable.Rows.Add(b.InvoiceItemBatchInfoID, b.InvoiceItemID, b.Bacth, b.Amount, b.ManufactureDate, b.ExpirationDate, b.AgregationCode, b.TempID);

            return invoiceBatchInfoTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable das informações de armamentos a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="weaponInfo">Lista da informações de armamentos para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable das informações de armamentos.</returns>
        private DataTable CreateInvoiceItemWeaponInfoParameter(List<InvoiceItemWeaponInfo> weaponInfo)
        {
            // Weapon rows hold a weapon and a muzzle serial number for an item, relating to it
            // through InvoiceItemID and carrying TempID.
            var invoiceItemWeaponInfoTable = new DataTable();
            invoiceItemWeaponInfoTable.Columns.Add("InvoiceItemWeaponInfoID", typeof(int));
            invoiceItemWeaponInfoTable.Columns.Add("InvoiceItemID", typeof(int));
            invoiceItemWeaponInfoTable.Columns.Add("WeaponSerialNumber", typeof(string));
            invoiceItemWeaponInfoTable.Columns.Add("MuzzleSerialNumber", typeof(string));
            invoiceItemWeaponInfoTable.Columns.Add("TempID", typeof(int));

            // A null or empty list gives the five-column table with no rows.
            if (weaponInfo != null && weaponInfo.Any())
                foreach (var w in weaponInfo)
                    invoiceItemWeaponInfoTable.Rows.Add(w.InvoiceItemWeaponInfoID, w.InvoiceItemID, w.WeaponSerialNumber, w.MuzzleSerialNumber, w.TempID);

            return invoiceItemWeaponInfoTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable das informações de importação a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="itemImport">Lista da informações de importação para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable das informações de importação.</returns>
        private DataTable CreateInvoiceItemImportParameter(List<InvoiceItemImport> itemImport)
        {
            // Each import declaration row carries both TempID and ItemImportTempID. Both addition
            // tables built below also have an ItemImportTempID column, so addition rows can be
            // matched to an import row through that value.
            var invoiceItemImportTable = new DataTable();
            invoiceItemImportTable.Columns.Add("InvoiceItemImportID", typeof(int));
            invoiceItemImportTable.Columns.Add("InvoiceItemID", typeof(int));
            invoiceItemImportTable.Columns.Add("ImportDeclarationNumber", typeof(string));
            invoiceItemImportTable.Columns.Add("ImportDeclarationDate", typeof(DateTime));
            invoiceItemImportTable.Columns.Add("ImportClearanceSite", typeof(string));
            invoiceItemImportTable.Columns.Add("ImportClearanceUF", typeof(string));
            invoiceItemImportTable.Columns.Add("ImportClearanceDate", typeof(DateTime));
            invoiceItemImportTable.Columns.Add("ImportTransportRouteType", typeof(int));
            invoiceItemImportTable.Columns.Add("ImportAFRMM", typeof(decimal));
            invoiceItemImportTable.Columns.Add("ImportType", typeof(int));
            invoiceItemImportTable.Columns.Add("ImportPurchaseDocument", typeof(string));
            invoiceItemImportTable.Columns.Add("ImportPurchaseUF", typeof(string));
            invoiceItemImportTable.Columns.Add("ImportExportCode", typeof(string));
            invoiceItemImportTable.Columns.Add("TempID", typeof(int));
            invoiceItemImportTable.Columns.Add("ItemImportTempID", typeof(int));

            // With a null or empty list the loop is skipped. Otherwise the 15 values fill the 15
            // columns in declared order.
            if (itemImport != null && itemImport.Any())
                foreach (var i in itemImport)
                    invoiceItemImportTable.Rows.Add(i.InvoiceItemImportID, i.InvoiceItemID, i.ImportDeclarationNumber, i.ImportDeclarationDate, i.ImportClearanceSite, i.ImportClearanceUF,
                        i.ImportClearanceDate, i.ImportTransportRouteType, i.ImportAFRMM, i.ImportType, i.ImportPurchaseDocument, i.ImportPurchaseUF, i.ImportExportCode, i.TempID,
                        i.ItemImportTempID);

            return invoiceItemImportTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable das informações de adições na importação a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="invoiceItemImportAdditions">Lista da informações de adições na importação para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable das informações de adições na importação.</returns>
        private DataTable CreateInvoiceItemImportAdditionsParameter(List<InvoiceItemImportAddition> invoiceItemImportAdditions)
        {
            // Builds the same eight-column layout as CreateInvoiceItemImportAdditionParameter. The
            // two methods differ only in how a missing AdditionDiscountValue is written.
            var invoiceItemImportAdditionTable = new DataTable();

            invoiceItemImportAdditionTable.Columns.Add("InvoiceItemImportAdditionID", typeof(int));
            invoiceItemImportAdditionTable.Columns.Add("InvoiceItemImportID", typeof(int));
            invoiceItemImportAdditionTable.Columns.Add("AdditionNumber", typeof(int));
            invoiceItemImportAdditionTable.Columns.Add("AdditionSequence", typeof(int));
            invoiceItemImportAdditionTable.Columns.Add("ManufacturerNumber", typeof(string));
            invoiceItemImportAdditionTable.Columns.Add("AdditionDiscountValue", typeof(decimal));
            invoiceItemImportAdditionTable.Columns.Add("AdditionDrawback", typeof(string));
            invoiceItemImportAdditionTable.Columns.Add("ItemImportTempID", typeof(int));

            // AdditionDiscountValue is nullable. A missing value is written as DBNull.Value, so
            // the decimal column holds a database null instead of a number. For example, no
            // discount gives DBNull, and 12.5 gives 12.5.
            if (invoiceItemImportAdditions != null && invoiceItemImportAdditions.Any())
                foreach (var a in invoiceItemImportAdditions)
                    invoiceItemImportAdditionTable.Rows.Add(a.InvoiceItemImportAdditionID, a.InvoiceItemImportID, a.AdditionNumber, a.AdditionSequence, a.ManufacturerNumber, a.AdditionDiscountValue.HasValue ? a.AdditionDiscountValue.Value : DBNull.Value, a.AdditionDrawback, a.ItemImportTempID);

            return invoiceItemImportAdditionTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable das informações do veículo do item da nota a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="vehicleInfo">Lista das informações do veículo do item da nota para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable das informações do veículo do item da nota.</returns>
        private DataTable CreateInvoiceItemVehicleInfoParameter(List<InvoiceItemVehicleInfo> vehicleInfo)
        {
            // Vehicle rows have no InvoiceItemID column. They carry their own
            // InvoiceItemVehicleInfoID and TempID.
            var invoiceItemVehicleInfoTable = new DataTable();

            // Several column names differ from the properties that fill them. OperationTypeID gets
            // VehicleOperationID, VINID gets VehicleVINID, ColorDetranID gets VehicleColorID, and
            // RestrictionID gets VehicleRestrictionID. Values bind by position, so the argument
            // order in Rows.Add, not the names, decides where each value lands.
            invoiceItemVehicleInfoTable.Columns.Add("InvoiceItemVehicleInfoID", typeof(int));
            invoiceItemVehicleInfoTable.Columns.Add("OperationTypeID", typeof(int));
            invoiceItemVehicleInfoTable.Columns.Add("Color", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("ColorDescription", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("VehicleChassis", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("VehicleSerialNumber", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("MotorNumber", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("YearManufacturingModel", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("YearManufacturing", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("PaintingType", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("VINID", typeof(int));
            invoiceItemVehicleInfoTable.Columns.Add("VehicleConditionID", typeof(int));
            invoiceItemVehicleInfoTable.Columns.Add("CodeBrandModel", typeof(string));
            invoiceItemVehicleInfoTable.Columns.Add("ColorDetranID", typeof(int));
            invoiceItemVehicleInfoTable.Columns.Add("RestrictionID", typeof(int));
            invoiceItemVehicleInfoTable.Columns.Add("TempID", typeof(int));

            // A null or empty list returns the 16-column table with no rows.
            if (vehicleInfo != null && vehicleInfo.Any())
                foreach (var v in vehicleInfo)
                    invoiceItemVehicleInfoTable.Rows.Add(v.InvoiceItemVehicleInfoID, v.VehicleOperationID, v.Color, v.ColorDescription, v.VehicleChassis, v.VehicleSerialNumber, v.MotorNumber, v.YearManufacturingModel, v.YearManufacturing, v.PaintingType, 
                        v.VehicleVINID, v.VehicleConditionID, v.CodeBrandModel, v.VehicleColorID, v.VehicleRestrictionID, v.TempID);

            return invoiceItemVehicleInfoTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable das informações de adições na importação a ser passado como parametro para a SP.
        /// </summary>
        /// <param name="itemImportAddition">Lista da informações de adições na importação para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable das informações de adições na importação.</returns>
        private DataTable CreateInvoiceItemImportAdditionParameter(List<InvoiceItemImportAddition> itemImportAddition)
        {
            // Has the same columns as CreateInvoiceItemImportAdditionsParameter, but
            // AdditionDiscountValue is handed to Rows.Add as it is, without the explicit
            // DBNull.Value mapping that method applies.
            var itemImportAdditionTable = new DataTable();

            itemImportAdditionTable.Columns.Add("InvoiceItemImportAdditionID", typeof(int));
            itemImportAdditionTable.Columns.Add("InvoiceItemImportID", typeof(int));
            itemImportAdditionTable.Columns.Add("AdditionNumber", typeof(int));
            itemImportAdditionTable.Columns.Add("AdditionSequence", typeof(int));
            itemImportAdditionTable.Columns.Add("ManufacturerNumber", typeof(string));
            itemImportAdditionTable.Columns.Add("AdditionDiscountValue", typeof(decimal));
            itemImportAdditionTable.Columns.Add("AdditionDrawback", typeof(string));
            itemImportAdditionTable.Columns.Add("ItemImportTempID", typeof(int));

            // Each addition becomes one row in list order. A null or empty list leaves the table
            // without rows.
            if (itemImportAddition != null && itemImportAddition.Any())
                foreach (var i in itemImportAddition)
                    itemImportAdditionTable.Rows.Add(i.InvoiceItemImportAdditionID, i.InvoiceItemImportID, i.AdditionNumber, i.AdditionSequence, i.ManufacturerNumber,
                        i.AdditionDiscountValue, i.AdditionDrawback, i.ItemImportTempID);

            return itemImportAdditionTable;
        }

        /// <summary>
        /// Metodo em criado para a criação do DataTable da Lista de ordem de coleta.
        /// </summary>
        /// <param name="collectionOrderList">Lsita da ordem de coleta para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable da ordem de coleta.</returns>
        private DataTable CreateCollectionOrderListParameter(List<CollectionOrder> collectionOrderList)
        {
            // The CollectionOrderID column is filled from InvoiceCollectionOrderID. Serial, CNPJ,
            // InternalCode, IE, UF and Phone are string columns, OccNumber is an int column, and
            // EmissionDate is a DateTime column.
            var collectionOrderTable = new DataTable();
            collectionOrderTable.Columns.Add("CollectionOrderID", typeof(int));
            collectionOrderTable.Columns.Add("Serial", typeof(string));
            collectionOrderTable.Columns.Add("OccNumber", typeof(int));
            collectionOrderTable.Columns.Add("EmissionDate", typeof(DateTime));
            collectionOrderTable.Columns.Add("CNPJ", typeof(string));
            collectionOrderTable.Columns.Add("InternalCode", typeof(string));
            collectionOrderTable.Columns.Add("IE", typeof(string));
            collectionOrderTable.Columns.Add("UF", typeof(string));
            collectionOrderTable.Columns.Add("Phone", typeof(string));

            // Each collection order becomes one row in list order. A null or empty list gives the
            // nine-column table with no rows.
            if (collectionOrderList != null && collectionOrderList.Count > 0)
                foreach (var co in collectionOrderList)
                    collectionOrderTable.Rows.Add(co.InvoiceCollectionOrderID, co.Serial, co.OccNumber, co.EmissionDate, co.CNPJ, co.InternalCode, co.IE, co.UF, co.Phone);

            return collectionOrderTable;
        }

        /// <summary>
        /// Método criado pra criar o DataTable da informação de manuseio a ser passado como paramerto para a SP.
        /// </summary>
        /// <param name="handlingInformationList">Lista da informação de manuseio para a criação do DataTable.</param>
        /// <returns>Retorna o DataTable da informação complementar de manuseio.</returns>
        private DataTable CreateInvoiceHandlingInformationListParameter(List<InvoiceHandlingInformation> handlingInformationList)
        {
            // Two int columns, holding the row's InvoiceHandlingInformationID and its Code.
            var handlingInformation = new DataTable();
            handlingInformation.Columns.Add("InvoiceHandlingInformationID", typeof(int));
            handlingInformation.Columns.Add("Code", typeof(int));

            // One row per handling entry, in list order. A null or empty list returns the
            // two-column table with no rows.
            if (handlingInformationList != null && handlingInformationList.Count > 0)
                foreach (var handling in handlingInformationList)
                    handlingInformation.Rows.Add(handling.InvoiceHandlingInformationID, handling.Code);

            return handlingInformation;
        }
    }
}
