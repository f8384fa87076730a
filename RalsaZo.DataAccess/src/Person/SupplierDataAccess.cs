/*
 * Reads and writes supplier records through named database routines using Dapper parameter bags,
 * sending the install's ClientId as installID on every call except RemoveTempTable, which sends
 * only a process id. Get builds a full supplier from eight result sets read in a fixed order.
 * Insert and Update turn the supplier's five child lists into DataTables and send them as
 * table-valued parameters. Across the write methods, optional text is sent only when non-empty,
 * and PersonEntityType decides whether individual or company fields go out, so the database sees
 * an absent parameter rather than an empty string. Spreadsheet import is three calls sharing one
 * process id: ValidateXls stages and checks rows, ImportXls copies them, and RemoveTempTable
 * deletes the staging rows.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace RalsaZo.DataAccess.Person
{
    /// <summary>
    /// Holds only the two dependencies set in the constructor and never changes them, so one
    /// instance can serve any number of calls.
    /// </summary>
    public class SupplierDataAccess
    {
        /// <summary>
        /// Its ClientId becomes the installID parameter that scopes each query and write to one
        /// install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed unchanged into every Database call made by this class.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores the arguments without checks, so a null installAttributes only fails later, when
        /// a method first reads ClientId.
        /// </summary>
        public SupplierDataAccess(InstallAttributes installAttributes,
                                  ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Loads one supplier with all its child collections in a single round trip; returns null
        /// when the routine yields no supplier row.
        /// </summary>
        public Supplier Get(int supplierID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierID);

            // The eight type arguments are matched to the routine's result sets by position:
            // Result1 is the supplier row, Result2 the addresses, and so on up to Result8 for Pix
            // keys. Reordering them here without changing the routine's output would put rows into
            // the wrong lists.
            var dataSet = Database.QueryMultiple<Supplier, SupplierAddress, SupplierContact, SupplierBankDetails, SupplierDocument, FinancialEvent, SupplierType, PersonPixKey>("SupplierGet", parameters, logger, 180);
            // If the supplier is not found, FirstOrDefault returns null, and null is returned.
            var supplier = dataSet.Result1.FirstOrDefault();
            if (supplier == null)
                return null;
            // Each child list is assigned exactly as returned, so an empty result set gives an
            // empty collection rather than a merged or filtered one.
            supplier.SupplierAddressList = dataSet.Result2;
            supplier.SupplierContactList = dataSet.Result3;
            supplier.SupplierBankDetailsList = dataSet.Result4;
            supplier.SupplierDocumentList = dataSet.Result5;
            supplier.SupplierFinancialEventList = dataSet.Result6;
            // The supplier type comes back as its own result set, of which only the first row is
            // used.
            supplier.SupplierType = dataSet.Result7.FirstOrDefault();
            supplier.SupplierPixKeyList = dataSet.Result8;

            return supplier;
        }

        /// <summary>
        /// Returns every supplier of the install, with no filtering or paging.
        /// </summary>
        public List<Supplier> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<Supplier>("SupplierList", parameters, logger);
        }

        /// <summary>
        /// Builds one page of suppliers. Every filter is optional and is sent only when it carries
        /// a value, so a null and an empty string give the same result; for example searchTerm ""
        /// behaves as no search term at all. isBlocked is an int?, not a bool?, so the caller
        /// passes a number.
        /// </summary>
        public PagedList<Supplier> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? supplierTypeID = null, int? isBlocked = null, bool? isCarrier = null)
        {
            var parameters = new DynamicParameters();
            // installID, page and pageSize are always sent, even when the caller keeps the
            // defaults of page 1 and 20 rows.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            if (!string.IsNullOrEmpty(cpf))
            {
                parameters.Add("Cpf", cpf);
            }

            if (!string.IsNullOrEmpty(cnpj))
            {
                parameters.Add("Cnpj", cnpj);
            }

            if (!string.IsNullOrEmpty(phone))
            {
                parameters.Add("Phone", phone);
            }

            if (!string.IsNullOrEmpty(email))
            {
                parameters.Add("Email", email);
            }

            // The nullable filters are tested with HasValue, so a zero supplierTypeID or an
            // isBlocked of 0 is still sent as a real filter.
            if (supplierTypeID.HasValue)
            {
                parameters.Add("SupplierTypeID", supplierTypeID);
            }

            if (isBlocked.HasValue)
            {
                parameters.Add("IsBlocked", isBlocked);
            }

            if (isCarrier.HasValue)
            {
                parameters.Add("IsCarrier", isCarrier);
            }

            // page and pageSize are sent twice: once inside the parameter bag and once as separate
            // arguments to ExecutePagedList.
            return Database.ExecutePagedList<Supplier>("SupplierPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Creates a supplier, together with all its child collections, in one database call, then
        /// writes the new id back onto the object passed in.
        /// </summary>
        public void Insert(Supplier supplier)
        {
            // The child tables are built before any scalar parameter. Each helper returns a table
            // with its full column set even for a null list, so all five table-valued parameters
            // are always sent, at worst with zero rows.
            var supplierAddressList = CreateSupplierAddressListParameter(supplier.SupplierAddressList);
            var supplierContactList = CreateSupplierContactListParameter(supplier.SupplierContactList);
            var supplierDocumentList = CreateSupplierDocumentListParameter(supplier.SupplierDocumentList);
            var supplierBankDetailsList = CreateSupplierBankDetailsListParameter(supplier.SupplierBankDetailsList);
            var supplierPixKeyList = CreateSupplierPixKeyListParameter(supplier.SupplierPixKeyList);

            var parameters = new DynamicParameters();

            parameters.Add("installID", this.installAttributes.ClientId);
            // These five values are sent unconditionally, so null references or default enum
            // values reach the routine as they are.
            parameters.Add("SupplierTypeID", supplier.SupplierTypeID);
            parameters.Add("PersonEntityType", supplier.PersonEntityType);
            parameters.Add("OfficialName", supplier.OfficialName);
            parameters.Add("IcmsContributorTypeID", supplier.IcmsContributorTypeID);

            // Name, Observation and the contact fields that follow are sent only when non-empty,
            // so blank text is never stored as an empty string by this call.
            if (!string.IsNullOrEmpty(supplier.Name))
            {
                parameters.Add("Name", supplier.Name);
            }

            if (!string.IsNullOrEmpty(supplier.Observation))
            {
                parameters.Add("Observation", supplier.Observation);
            }
            // The three flags are always sent, so false is written explicitly rather than left to
            // a database default.
            parameters.Add("IsCarrier", supplier.IsCarrier);
            parameters.Add("Blocked", supplier.Blocked);
            parameters.Add("RuralProducer", supplier.RuralProducer);

            if (!string.IsNullOrEmpty(supplier.Phone))
            {
                parameters.Add("Phone", supplier.Phone);
            }

            if (!string.IsNullOrEmpty(supplier.Email))
            {
                parameters.Add("Email", supplier.Email);
            }

            if (!string.IsNullOrEmpty(supplier.Mobile))
            {
                parameters.Add("Mobile", supplier.Mobile);
            }

            if (!string.IsNullOrEmpty(supplier.Site))
            {
                parameters.Add("Site", supplier.Site);
            }

            if (!string.IsNullOrEmpty(supplier.FiscalRecipientEmail))
            {
                parameters.Add("FiscalRecipientEmail", supplier.FiscalRecipientEmail);
            }

            // Only Individual takes this branch, which sends Cpf, the identity-document fields,
            // gender and birthday. Every other entity type sends Cnpj, Ie and Im instead. Fields
            // belonging to the other branch are never sent, even when they are set on the object.
            if (supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(supplier.Cpf))
                {
                    parameters.Add("Cpf", supplier.Cpf);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentNumber))
                {
                    parameters.Add("DocumentNumber", supplier.DocumentNumber);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentIssuer))
                {
                    parameters.Add("DocumentIssuer", supplier.DocumentIssuer);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentState))
                {
                    parameters.Add("DocumentState", supplier.DocumentState);
                }

                // Unlike the text fields, PersonGender is sent for every individual without an
                // emptiness check.
                parameters.Add("PersonGender", supplier.PersonGender);

                if (supplier.Birthday.HasValue)
                {
                    // The birthday goes out as text in year-month-day form; for example, 5 March
                    // 1990 is sent as "1990-03-05".
                    parameters.Add("Birthday", supplier.Birthday.Value.ToString("yyyy-MM-dd"));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(supplier.Cnpj))
                {
                    parameters.Add("Cnpj", supplier.Cnpj);
                }

                if (!string.IsNullOrEmpty(supplier.Ie))
                {
                    parameters.Add("Ie", supplier.Ie);
                }

                if (!string.IsNullOrEmpty(supplier.Im))
                {
                    parameters.Add("Im", supplier.Im);
                }
            }

            /* MULTIPLE INFOS */
            parameters.Add("SupplierAddressList", Database.GetTableValueParameter(supplierAddressList, "dbo.SupplierAddressTableType"));
            // Each DataTable is wrapped with the name of a database table type. The column order
            // built in the Create…Parameter helpers has to match that type's definition.
            parameters.Add("SupplierContactList", Database.GetTableValueParameter(supplierContactList, "dbo.SupplierContactTableType"));
            parameters.Add("SupplierBankDetailsList", Database.GetTableValueParameter(supplierBankDetailsList, "dbo.SupplierBankDetailsTableType"));
            parameters.Add("SupplierPixKeyList", Database.GetTableValueParameter(supplierPixKeyList, "dbo.SupplierPixKeyTableType"));
            parameters.Add("SupplierDocumentList", Database.GetTableValueParameter(supplierDocumentList, "dbo.SupplierDocumentTableType"));
            /* MULTIPLE INFOS */

            var supplierID = Database.ExecuteScalar("SupplierInsert", parameters, logger);

            // The value from ExecuteScalar is taken as the new supplier id, so callers can read
            // supplier.SupplierID once Insert returns.
            supplier.SupplierID = supplierID;
        }

        /// <summary>
        /// Follows the same parameter rules as Insert and also sends SupplierID. The routine
        /// receives the complete current child lists, and each row still carries its own id next to
        /// the SupplierID.
        /// </summary>
        public void Update(Supplier supplier)
        {
            var supplierAddressList = CreateSupplierAddressListParameter(supplier.SupplierAddressList);
            var supplierContactList = CreateSupplierContactListParameter(supplier.SupplierContactList);
            var supplierDocumentList = CreateSupplierDocumentListParameter(supplier.SupplierDocumentList);
            var supplierBankDetailsList = CreateSupplierBankDetailsListParameter(supplier.SupplierBankDetailsList);
            var supplierPixKeyList = CreateSupplierPixKeyListParameter(supplier.SupplierPixKeyList);

            var parameters = new DynamicParameters();

            parameters.Add("installID", this.installAttributes.ClientId);
            // Which supplier to update is chosen by this id together with installID.
            parameters.Add("SupplierID", supplier.SupplierID);
            parameters.Add("SupplierTypeID", supplier.SupplierTypeID);
            parameters.Add("PersonEntityType", supplier.PersonEntityType);
            parameters.Add("OfficialName", supplier.OfficialName);
            parameters.Add("IcmsContributorTypeID", supplier.IcmsContributorTypeID);

            if (!string.IsNullOrEmpty(supplier.Name))
            {
                parameters.Add("Name", supplier.Name);
            }

            if (!string.IsNullOrEmpty(supplier.Observation))
            {
                parameters.Add("Observation", supplier.Observation);
            }

            parameters.Add("IsCarrier", supplier.IsCarrier);
            parameters.Add("Blocked", supplier.Blocked);
            parameters.Add("RuralProducer", supplier.RuralProducer);

            if (!string.IsNullOrEmpty(supplier.Phone))
            {
                parameters.Add("Phone", supplier.Phone);
            }

            if (!string.IsNullOrEmpty(supplier.Email))
            {
                parameters.Add("Email", supplier.Email);
            }

            if (!string.IsNullOrEmpty(supplier.Mobile))
            {
                parameters.Add("Mobile", supplier.Mobile);
            }

            if (!string.IsNullOrEmpty(supplier.Site))
            {
                parameters.Add("Site", supplier.Site);
            }

            if (!string.IsNullOrEmpty(supplier.FiscalRecipientEmail))
            {
                parameters.Add("FiscalRecipientEmail", supplier.FiscalRecipientEmail);
            }

            // The branch choice matches Insert, so changing the entity type on an update only
            // sends the new type's document fields.
            if (supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(supplier.Cpf))
                {
                    parameters.Add("Cpf", supplier.Cpf);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentNumber))
                {
                    parameters.Add("DocumentNumber", supplier.DocumentNumber);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentIssuer))
                {
                    parameters.Add("DocumentIssuer", supplier.DocumentIssuer);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentState))
                {
                    parameters.Add("DocumentState", supplier.DocumentState);
                }

                parameters.Add("PersonGender", supplier.PersonGender);

                if (supplier.Birthday.HasValue)
                {
                    parameters.Add("Birthday", supplier.Birthday.Value.ToString("yyyy-MM-dd"));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(supplier.Cnpj))
                {
                    parameters.Add("Cnpj", supplier.Cnpj);
                }

                if (!string.IsNullOrEmpty(supplier.Ie))
                {
                    parameters.Add("Ie", supplier.Ie);
                }

                if (!string.IsNullOrEmpty(supplier.Im))
                {
                    parameters.Add("Im", supplier.Im);
                }
            }

            /* MULTIPLE INFOS */
            parameters.Add("SupplierAddressList", Database.GetTableValueParameter(supplierAddressList, "dbo.SupplierAddressTableType"));
            // Like Insert, all five lists are sent even when empty, so the routine always gets a
            // table for each one.
            parameters.Add("SupplierContactList", Database.GetTableValueParameter(supplierContactList, "dbo.SupplierContactTableType"));
            parameters.Add("SupplierBankDetailsList", Database.GetTableValueParameter(supplierBankDetailsList, "dbo.SupplierBankDetailsTableType"));
            parameters.Add("SupplierPixKeyList", Database.GetTableValueParameter(supplierPixKeyList, "dbo.SupplierPixKeyTableType"));
            parameters.Add("SupplierDocumentList", Database.GetTableValueParameter(supplierDocumentList, "dbo.SupplierDocumentTableType"));
            /* MULTIPLE INFOS */

            Database.Execute("SupplierUpdate", parameters, logger, 180);
        }

        /// <summary>
        /// Deletes by SupplierID within the current install; any dependent-row handling is up to
        /// the routine.
        /// </summary>
        public void Delete(int supplierID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierID);

            Database.Execute("SupplierDelete", parameters, logger, 180);
        }

        /// <summary>
        /// Returns the rows that SupplierListDependencies reports for this supplier within the
        /// install.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int supplierID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierID);

            return Database.Query<RecordDependencyItem>("SupplierListDependencies", parameters, logger);
        }

        /// <summary>
        /// Builds the address table with 16 columns in a fixed order. A null or empty list gives a
        /// table with those columns and no rows.
        /// </summary>
        private DataTable CreateSupplierAddressListParameter(List<SupplierAddress> supplierAddressList)
        {
            var tb = new DataTable();
            tb.Columns.Add("SupplierAddressID", typeof(int));
            tb.Columns.Add("SupplierID", typeof(int));
            tb.Columns.Add("AddressTypeID", typeof(int));
            tb.Columns.Add("AddressID", typeof(int));
            tb.Columns.Add("Address", typeof(string));
            tb.Columns.Add("Number", typeof(string));
            tb.Columns.Add("Complement", typeof(string));
            tb.Columns.Add("District", typeof(string));
            tb.Columns.Add("City", typeof(string));
            tb.Columns.Add("State", typeof(string));
            tb.Columns.Add("Country", typeof(string));
            tb.Columns.Add("Zipcode", typeof(string));
            tb.Columns.Add("CityIbgeCode", typeof(int));
            tb.Columns.Add("StateIbgeCode", typeof(int));
            // IsActive and IsDefault are integer columns, so the model values must convert to int
            // when a row is added.
            tb.Columns.Add("IsActive", typeof(int));
            tb.Columns.Add("IsDefault", typeof(int));

            if (supplierAddressList != null && supplierAddressList.Count > 0)
            {
                foreach (var address in supplierAddressList)
                {
                    // DataTable.Rows.Add assigns values by position, so the order of these
                    // arguments must follow the order of the columns added above.
                    tb.Rows.Add(address.SupplierAddressID,
                                address.SupplierID,
                                address.AddressTypeID,
                                address.AddressID,
                                address.Address,
                                address.Number,
                                address.Complement,
                                address.District,
                                address.City,
                                address.State,
                                address.Country,
                                address.Zipcode,
                                address.CityIbgeCode,
                                address.StateIbgeCode,
                                address.IsActive,
                                address.IsDefault);
                }
            }

            return tb;
        }

        /// <summary>
        /// Builds the contact table with six columns; a null or empty list gives zero rows.
        /// </summary>
        private DataTable CreateSupplierContactListParameter(List<SupplierContact> supplierContactList)
        {
            var tb = new DataTable();
            tb.Columns.Add("SupplierContactID", typeof(int));
            tb.Columns.Add("SupplierID", typeof(int));
            tb.Columns.Add("Name", typeof(string));
            tb.Columns.Add("Role", typeof(string));
            tb.Columns.Add("Phone", typeof(string));
            tb.Columns.Add("Email", typeof(string));

            if (supplierContactList != null && supplierContactList.Count > 0)
            {
                foreach (var contact in supplierContactList)
                {
                    // Values are positional, in the same order as the six columns.
                    tb.Rows.Add(contact.SupplierContactID,
                                contact.SupplierID,
                                contact.Name,
                                contact.Role,
                                contact.Phone,
                                contact.Email);
                }
            }

            return tb;
        }

        /// <summary>
        /// Builds the document table with five columns, including both the document text and its
        /// URL.
        /// </summary>
        private DataTable CreateSupplierDocumentListParameter(List<SupplierDocument> supplierDocumentList)
        {
            var tb = new DataTable();
            tb.Columns.Add("SupplierDocumentID", typeof(int));
            tb.Columns.Add("SupplierID", typeof(int));
            tb.Columns.Add("DocumentTypeID", typeof(int));
            tb.Columns.Add("Document", typeof(string));
            tb.Columns.Add("DocumentUrl", typeof(string));

            if (supplierDocumentList != null && supplierDocumentList.Count > 0)
            {
                foreach (var document in supplierDocumentList)
                {
                    // Values go in by position, matching the five columns above.
                    tb.Rows.Add(document.SupplierDocumentID,
                                document.SupplierID,
                                document.DocumentTypeID,
                                document.Document,
                                document.DocumentUrl);
                }
            }

            return tb;
        }

        /// <summary>
        /// Builds the bank details table with seven columns. Agency and account numbers and their
        /// check digits are stored as strings, which keeps leading zeros.
        /// </summary>
        private DataTable CreateSupplierBankDetailsListParameter(List<SupplierBankDetails> supplierBankDetailsList)
        {
            var tb = new DataTable();
            tb.Columns.Add("SupplierBankDetailsID", typeof(int));
            tb.Columns.Add("SupplierID", typeof(int));
            tb.Columns.Add("BankID", typeof(int));
            tb.Columns.Add("AgencyNumber", typeof(string));
            tb.Columns.Add("AgencyDigit", typeof(string));
            tb.Columns.Add("AccountNumber", typeof(string));
            tb.Columns.Add("AccountDigit", typeof(string));

            if (supplierBankDetailsList != null && supplierBankDetailsList.Count > 0)
            {
                foreach (var bankDetails in supplierBankDetailsList)
                {
                    // Values go in by position, matching the seven columns above.
                    tb.Rows.Add(bankDetails.SupplierBankDetailsID,
                                bankDetails.SupplierID,
                                bankDetails.BankID,
                                bankDetails.AgencyNumber,
                                bankDetails.AgencyDigit,
                                bankDetails.AccountNumber,
                                bankDetails.AccountDigit);
                }
            }

            return tb;
        }

        /// <summary>
        /// Builds the Pix key table with three columns. Unlike the other four child tables, it has
        /// no SupplierID column.
        /// </summary>
        private DataTable CreateSupplierPixKeyListParameter(List<PersonPixKey> pixKeyList)
        {
            var tb = new DataTable();
            tb.Columns.Add("PersonPixKeyID", typeof(int));
            tb.Columns.Add("PixKeyValue", typeof(string));
            tb.Columns.Add("PixKeyTypeID", typeof(int));


            // A null or empty list gives a table with only the columns and no rows.
            if (pixKeyList != null && pixKeyList.Any())
            {
                pixKeyList.ForEach(x =>
                {
                    // The three values fill PersonPixKeyID, PixKeyValue and PixKeyTypeID, in that
                    // order.
                    tb.Rows.Add(x.PersonPixKeyID, x.PixKeyValue, x.PixKeyType);
                });
            }

            return tb;
        }

        /// <summary>
        /// Produces rows for spreadsheet export. It uses the same optional filters as GetPagedList
        /// except isCarrier, and it has no paging, so it returns every matching supplier.
        /// </summary>
        public List<SupplierXls> Export(string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? supplierTypeID = null, int? isBlocked = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }

            if (!string.IsNullOrEmpty(cpf))
            {
                parameters.Add("Cpf", cpf);
            }

            if (!string.IsNullOrEmpty(cnpj))
            {
                parameters.Add("Cnpj", cnpj);
            }

            if (!string.IsNullOrEmpty(phone))
            {
                parameters.Add("Phone", phone);
            }

            if (!string.IsNullOrEmpty(email))
            {
                parameters.Add("Email", email);
            }

            if (supplierTypeID.HasValue)
            {
                parameters.Add("SupplierTypeID", supplierTypeID);
            }

            if (isBlocked.HasValue)
            {
                parameters.Add("IsBlocked", isBlocked);
            }

            // The first result set holds the supplier rows and the second holds addresses, which
            // are joined in memory below.
            var dataSet = Database.QueryMultiple<SupplierXls, SupplierAddress>("SupplierExport", parameters, logger, 180);

            var supplierList = dataSet.Result1;
            var supplierAddressList = dataSet.Result2;

            // Each supplier takes the first address in the second result set that has its
            // SupplierID, so the routine's row order decides which address is exported. Suppliers
            // with no matching address keep the address fields exactly as the first result set
            // gave them.
            foreach (var sup in supplierList)
            {
                var supAddress = supplierAddressList.Where(x => x.SupplierID == sup.SupplierID).FirstOrDefault();
                if (supAddress != null)
                {
                    // Only these seven address fields are copied onto the export row.
                    sup.Address = supAddress.Address;
                    sup.Number = supAddress.Number;
                    sup.Complement = supAddress.Complement;
                    sup.District = supAddress.District;
                    sup.City = supAddress.City;
                    sup.State = supAddress.State;
                    sup.Zipcode = supAddress.Zipcode;
                }
            }

            return supplierList;
        }

        /// <summary>
        /// Stages an uploaded spreadsheet and runs server-side validation on it. It returns a
        /// process id, a row count, validation messages and the parsed rows; the caller passes that
        /// process id to ImportXls and RemoveTempTable.
        /// </summary>
        public ImportTableValidate ValidateXls(Stream stream)
        {
            // A raw connection string is needed here because SqlBulkCopy works outside the
            // Database helper.
            var connectionString = Database.GetConnectionString(DatabaseEnum.Default, logger, true);

            // A new Guid for each call tags this upload's rows, so several uploads can sit in the
            // staging table side by side.
            var processID = Guid.NewGuid();
            var installID = installAttributes.ClientId;

            try
            {
                // The table read from the stream is disposed once the bulk copy has finished.
                using (var table = ExcelReader.Read2(stream))
                {

                    #region ProcessID
                    // When a column with a DefaultValue is added to a DataTable, the rows already
                    // in it take that value, so every sheet row is tagged with this process id.
                    var dcProcessID = new DataColumn("ProcessID", typeof(string));
                    dcProcessID.DefaultValue = processID.ToString();
                    table.Columns.Add(dcProcessID);
                    #endregion

                    #region Client
                    // InstallID is added the same way, so each staged row also carries the current
                    // install.
                    var dcInstallID = new DataColumn("InstallID", typeof(int));
                    dcInstallID.DefaultValue = installID;
                    table.Columns.Add(dcInstallID);
                    #endregion

                    // No column mappings are set, so SqlBulkCopy matches columns by position. The
                    // sheet's columns followed by ProcessID and InstallID must therefore line up
                    // with the columns of SupplierImportValidation.
                    using (var sqlBulkCopy = new SqlBulkCopy(connectionString))
                    {
                        // SqlBulkCopy counts BulkCopyTimeout in seconds.
                        sqlBulkCopy.BulkCopyTimeout = 1000;
                        sqlBulkCopy.DestinationTableName = "[SupplierImportValidation]";
                        sqlBulkCopy.WriteToServer(table);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the sheet or bulk-copying it is rethrown as
                // InvalidOperationException with a fixed user-facing message, and the original
                // exception kept as the inner exception.
                throw new InvalidOperationException("Planilha inválida, favor conferir os dados digitados de acordo o modelo de importação.", ex);
            }

            // Validation runs only after the copy has succeeded, and it looks at the staged rows
            // through installID and ProcessID.
            var parametersValidate = new DynamicParameters();
            parametersValidate.Add("installID", installAttributes.ClientId);
            parametersValidate.Add("ProcessID", processID.ToString());

            // Three result sets come back in order: a single count, the validation messages, and
            // the staged rows mapped as SupplierXls.
            var resultValidate = Database.QueryMultiple<int, ImportValidationMessage, SupplierXls>(
                "SupplierImportValidate",
                parametersValidate,
                logger,
                180);

            // ItemQuantity is the first value of the count result set, or 0 when that set is
            // empty, because that is FirstOrDefault's default for int.
            var importValidate = new ImportTableValidate
            {
                ProcessId = processID.ToString(),
                ItemQuantity = resultValidate.Result1.FirstOrDefault(),
                ValidationMessages = resultValidate.Result2,
                Supliers = resultValidate.Result3
            };

            return importValidate;
        }

        /// <summary>
        /// Copies the rows staged under processId into the supplier data for the current install.
        /// </summary>
        public void ImportXls(string processId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("installID", installAttributes.ClientId);
                parameters.Add("ProcessID", processId);

                // The scalar result is not used; the call only needs to finish without an error.
                Database.ExecuteScalar("SupplierImportCopy", parameters, logger);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as InvalidOperationException. Its message is a fixed
                // text followed by the inner exception's full ToString output, and the original
                // exception is kept as the inner exception.
                throw new InvalidOperationException("Ocorreu um erro. Refaça a importação e verifique se o último item foi inserido. Os registros já inseridos não serão duplicados." + ex?.ToString(), ex);
            }
        }

        /// <summary>
        /// Deletes the staging rows for one upload. It sends only ProcessID, since each ValidateXls
        /// call creates a new Guid for that id.
        /// </summary>
        public void RemoveTempTable(string processID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("ProcessID", processID);

            Database.Execute("DeleteSupplierImportValidation", parameters, logger, 180);
        }

        /// <summary>
        /// Returns suppliers matching a search term for autocomplete. SearchTerm is always sent,
        /// even when null or empty, while IsTransporter is sent only when the caller gives it.
        /// </summary>
        public List<Supplier> Autocomplete(string searchTerm, bool? isTransporter)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);

            if (isTransporter.HasValue)
            {
                parameters.Add("IsTransporter", isTransporter);
            }

            return Database.Query<Supplier>("SupplierAutocomplete", parameters, logger);
        }

        /// <summary>
        /// Looks for another supplier with the same document, using PersonEntityType, Cpf and Cnpj;
        /// both document values are sent even when null. supplierID is not sent to the database and
        /// is only compared with the id the routine returns.
        /// </summary>
        public Supplier CheckExists(int supplierID, int personEntityType, string cpf, string cnpj)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PersonEntityType", personEntityType);
            parameters.Add("Cpf", cpf);
            parameters.Add("Cnpj", cnpj);

            var supplierIDExistent = Database.ExecuteScalar("SupplierCheckExists", parameters, logger);

            // The result is null when nothing is found (0) or when the match is the supplier being
            // edited. For example, supplierID 5 with a lookup result of 5 gives null, and
            // supplierID 0 with a lookup result of 0 gives null.
            if (supplierIDExistent == supplierID || supplierIDExistent == 0)
            {
                return null;
            }
            else if (supplierID != 0)
            {
                // When the caller passes a nonzero supplierID, this also returns the supplier found
                // by the lookup. For example, with supplierID 5 and a lookup result of 9,
                // supplier 9 is returned.
                return Get(supplierIDExistent);
            }

            // For a new supplier (supplierID 0) whose lookup finds 7, supplier 7 is loaded and
            // returned. Get itself returns null if that row no longer exists.
            return Get(supplierIDExistent);
        }

        /// <summary>
        /// Loads a single supplier row through a routine made for purchases. Only one row type is
        /// mapped, so no child collections are filled in.
        /// </summary>
        public Supplier GetForPurchase(int supplierID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierID);

            return Database.QuerySingleOrDefault<Supplier>("SupplierGetForPurchase", parameters, logger);
        }

        /// <summary>
        /// Creates a supplier with a smaller set of fields: individuals send Cpf and
        /// DocumentNumber, and all other entity types send Cnpj and Ie. No child tables and no
        /// flags are sent.
        /// </summary>
        public void InsertForPurchase(Supplier supplier)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PersonEntityType", supplier.PersonEntityType);
            parameters.Add("OfficialName", supplier.OfficialName);

            if (!string.IsNullOrEmpty(supplier.Phone))
            {
                parameters.Add("Phone", supplier.Phone);
            }

            if (!string.IsNullOrEmpty(supplier.Email))
            {
                parameters.Add("Email", supplier.Email);
            }

            if (supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(supplier.Cpf))
                {
                    parameters.Add("Cpf", supplier.Cpf);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentNumber))
                {
                    parameters.Add("DocumentNumber", supplier.DocumentNumber);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(supplier.Cnpj))
                {
                    parameters.Add("Cnpj", supplier.Cnpj);
                }

                if (!string.IsNullOrEmpty(supplier.Ie))
                {
                    parameters.Add("Ie", supplier.Ie);
                }
            }

            // As in Insert, the scalar result is taken as the new id and written back onto the
            // supplier.
            var supplierID = Database.ExecuteScalar("SupplierInsertForPurchase", parameters, logger);

            supplier.SupplierID = supplierID;
        }

        /// <summary>
        /// Updates the same small set of fields as InsertForPurchase, chosen by SupplierID within
        /// the install.
        /// </summary>
        public void UpdateForPurchase(Supplier supplier)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplier.SupplierID);
            parameters.Add("PersonEntityType", supplier.PersonEntityType);
            parameters.Add("OfficialName", supplier.OfficialName);

            if (!string.IsNullOrEmpty(supplier.Phone))
            {
                parameters.Add("Phone", supplier.Phone);
            }

            if (!string.IsNullOrEmpty(supplier.Email))
            {
                parameters.Add("Email", supplier.Email);
            }

            // The individual/company split matches InsertForPurchase, so only the current type's
            // document fields are sent.
            if (supplier.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!string.IsNullOrEmpty(supplier.Cpf))
                {
                    parameters.Add("Cpf", supplier.Cpf);
                }

                if (!string.IsNullOrEmpty(supplier.DocumentNumber))
                {
                    parameters.Add("DocumentNumber", supplier.DocumentNumber);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(supplier.Cnpj))
                {
                    parameters.Add("Cnpj", supplier.Cnpj);
                }

                if (!string.IsNullOrEmpty(supplier.Ie))
                {
                    parameters.Add("Ie", supplier.Ie);
                }
            }

            Database.Execute("SupplierUpdateForPurchase", parameters, logger, 180);
        }

        /// <summary>
        /// Loads a supplier and its addresses for use as an invoice transporter, from two result
        /// sets.
        /// </summary>
        public Supplier GetForInvoiceTransporter(int supplierID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SupplierID", supplierID);

            var dataSet = Database.QueryMultiple<Supplier, SupplierAddress>("SupplierGetForInvoiceTransporter", parameters, logger, 180);

            var supplier = new Supplier();
            supplier.SupplierAddressList = new List<SupplierAddress>();
            // supplier becomes the first row of the first result set, or null when that set is
            // empty, so an unknown id returns null. Only a found supplier gets the address list.
            supplier = dataSet.Result1.FirstOrDefault();
            if (supplier != null)
            {
                supplier.SupplierAddressList = dataSet.Result2;
            }

            return supplier;
        }

        /// <summary>
        /// Creates one supplier from a spreadsheet row in a single call that also carries address
        /// fields. Parameter names differ from the model's: Name goes out as alternativeName and
        /// Address as addressStreet. There is no entity-type branch, so Cpf and Cnpj are both sent
        /// whenever they are non-empty.
        /// </summary>
        public void InsertForImport(SupplierXls supplier)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("officialName", supplier.OfficialName);

            if (!string.IsNullOrEmpty(supplier.Name))
                parameters.Add("alternativeName", supplier.Name);

            if (!string.IsNullOrEmpty(supplier.PersonGender))
                parameters.Add("personGender", supplier.PersonGender);

            if (!string.IsNullOrEmpty(supplier.Cpf))
                parameters.Add("cpf", supplier.Cpf);

            if (!string.IsNullOrEmpty(supplier.DocumentNumber))
                parameters.Add("documentNumber", supplier.DocumentNumber);

            if (!string.IsNullOrEmpty(supplier.DocumentIssuer))
                parameters.Add("documentIssuer", supplier.DocumentIssuer);

            if (!string.IsNullOrEmpty(supplier.DocumentState))
                parameters.Add("documentState", supplier.DocumentState);

            // Nullable ids and codes are sent only when they are not null, while the text fields
            // are skipped when null or empty.
            if (supplier.IcmsContributorTypeID != null)
                parameters.Add("icmsContributorTypeID", supplier.IcmsContributorTypeID);

            if (!string.IsNullOrEmpty(supplier.Cnpj))
                parameters.Add("cnpj", supplier.Cnpj);

            if (!string.IsNullOrEmpty(supplier.Ie))
                parameters.Add("ie", supplier.Ie);

            if (!string.IsNullOrEmpty(supplier.Phone))
                parameters.Add("phone", supplier.Phone);

            if (!string.IsNullOrEmpty(supplier.Mobile))
                parameters.Add("mobile", supplier.Mobile);

            if (!string.IsNullOrEmpty(supplier.Fax))
                parameters.Add("fax", supplier.Fax);

            if (!string.IsNullOrEmpty(supplier.Email))
                parameters.Add("email", supplier.Email);

            if (!string.IsNullOrEmpty(supplier.Site))
                parameters.Add("site", supplier.Site);

            // isCarrier starts at 0. Adding the same name again to a DynamicParameters bag
            // replaces the earlier value, so the exact text "sim" turns it into 1. The comparison
            // is case-sensitive, so "Sim" or "SIM" leaves it at 0.
            parameters.Add("isCarrier", 0);
            if (supplier.IsCarrierImp == "sim")
                parameters.Add("isCarrier", 1);

            // ruralProducer follows the same rule: 1 only for the exact text "sim", otherwise 0.
            parameters.Add("ruralProducer", 0);
            if (supplier.RuralProducerImp == "sim")
                parameters.Add("ruralProducer", 1);

            // The address ids are sent only when present, which lets the routine link the row to
            // an existing address.
            if (supplier.AddressID != null)
                parameters.Add("addressID", supplier.AddressID);

            if (supplier.SupplierAddressID != null)
                parameters.Add("supplierAddressID", supplier.SupplierAddressID);

            if (!string.IsNullOrEmpty(supplier.Address))
                parameters.Add("addressStreet", supplier.Address);

            if (!string.IsNullOrEmpty(supplier.Number))
                parameters.Add("addressNumber", supplier.Number);

            if (!string.IsNullOrEmpty(supplier.Complement))
                parameters.Add("addressComplement", supplier.Complement);

            if (!string.IsNullOrEmpty(supplier.District))
                parameters.Add("addressDistrict", supplier.District);

            if (!string.IsNullOrEmpty(supplier.City))
                parameters.Add("addressCity", supplier.City);

            if (!string.IsNullOrEmpty(supplier.State))
                parameters.Add("addressState", supplier.State);

            if (!string.IsNullOrEmpty(supplier.Zipcode))
                parameters.Add("addressZipcode", supplier.Zipcode);

            if (supplier.IbgeCityCode != null)
                parameters.Add("addressIbgeCityCode", supplier.IbgeCityCode);

            if (supplier.IbgeStateCode != null)
                parameters.Add("addressIbgeStateCode", supplier.IbgeStateCode);

            var supplierID = Database.ExecuteScalar("SupplierInsertForImportNew", parameters, logger);

            // The scalar result is written back as the supplier's id.
            supplier.SupplierID = supplierID;

        }

        /// <summary>
        /// Updates a supplier from a spreadsheet row with the same field mapping as
        /// InsertForImport. It does not send isCarrier or ruralProducer.
        /// </summary>
        public void UpdateForImport(SupplierXls supplier)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            // Reading SupplierID.Value throws InvalidOperationException when the row has no id,
            // before any call reaches the database.
            parameters.Add("supplierID", supplier.SupplierID.Value);
            parameters.Add("officialName", supplier.OfficialName);

            if (!string.IsNullOrEmpty(supplier.Name))
                parameters.Add("alternativeName", supplier.Name);

            if (!string.IsNullOrEmpty(supplier.PersonGender))
                parameters.Add("personGender", supplier.PersonGender);

            if (!string.IsNullOrEmpty(supplier.Cpf))
                parameters.Add("cpf", supplier.Cpf);

            if (!string.IsNullOrEmpty(supplier.DocumentNumber))
                parameters.Add("documentNumber", supplier.DocumentNumber);

            if (!string.IsNullOrEmpty(supplier.DocumentIssuer))
                parameters.Add("documentIssuer", supplier.DocumentIssuer);

            if (!string.IsNullOrEmpty(supplier.DocumentState))
                parameters.Add("documentState", supplier.DocumentState);

            if (supplier.IcmsContributorTypeID != null)
                parameters.Add("icmsContributorTypeID", supplier.IcmsContributorTypeID);

            if (!string.IsNullOrEmpty(supplier.Cnpj))
                parameters.Add("cnpj", supplier.Cnpj);

            if (!string.IsNullOrEmpty(supplier.Ie))
                parameters.Add("ie", supplier.Ie);

            if (!string.IsNullOrEmpty(supplier.Phone))
                parameters.Add("phone", supplier.Phone);

            if (!string.IsNullOrEmpty(supplier.Mobile))
                parameters.Add("mobile", supplier.Mobile);

            if (!string.IsNullOrEmpty(supplier.Fax))
                parameters.Add("fax", supplier.Fax);

            if (!string.IsNullOrEmpty(supplier.Email))
                parameters.Add("email", supplier.Email);

            if (!string.IsNullOrEmpty(supplier.Site))
                parameters.Add("site", supplier.Site);

            // The address ids are sent only when present, so the routine receives whichever
            // existing address references the row carries.
            if (supplier.AddressID != null)
                parameters.Add("addressID", supplier.AddressID);

            if (supplier.SupplierAddressID != null)
                parameters.Add("supplierAddressID", supplier.SupplierAddressID);

            if (!string.IsNullOrEmpty(supplier.Address))
                parameters.Add("addressStreet", supplier.Address);

            if (!string.IsNullOrEmpty(supplier.Number))
                parameters.Add("addressNumber", supplier.Number);

            if (!string.IsNullOrEmpty(supplier.Complement))
                parameters.Add("addressComplement", supplier.Complement);

            if (!string.IsNullOrEmpty(supplier.District))
                parameters.Add("addressDistrict", supplier.District);

            if (!string.IsNullOrEmpty(supplier.City))
                parameters.Add("addressCity", supplier.City);

            if (!string.IsNullOrEmpty(supplier.State))
                parameters.Add("addressState", supplier.State);

            if (!string.IsNullOrEmpty(supplier.Zipcode))
                parameters.Add("addressZipcode", supplier.Zipcode);

            if (supplier.IbgeCityCode != null)
                parameters.Add("addressIbgeCityCode", supplier.IbgeCityCode);

            if (supplier.IbgeStateCode != null)
                parameters.Add("addressIbgeStateCode", supplier.IbgeStateCode);

            Database.Execute("SupplierUpdateForImportNew", parameters, logger, 180);

        }

        /// <summary>
        /// Returns the supplier addresses for a person id within the current install.
        /// </summary>
        public List<SupplierAddress> SupplierAddressListByPersonID(int personID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", this.installAttributes.ClientId);
            parameters.Add("PersonID", personID);

            return Database.Query<SupplierAddress>("SupplierAddressListByPersonID", parameters, logger);
        }

        /// <summary>
        /// Private holder for one message text, visible only inside SupplierDataAccess.
        /// </summary>
        private class MessagesImportaValidationMessage
        {
            public string Message { get; set; }
        }
    }
}
