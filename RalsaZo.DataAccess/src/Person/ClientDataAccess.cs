/*
 * Reads and writes client records through named database commands, using Dapper parameter sets
 * that always carry installAttributes.ClientId as the install key. Get and Export fetch several
 * result sets in one round trip and attach the child rows to the parent objects in memory. Get
 * also resolves bank and document-type references through other data-access classes. The full save
 * paths (Insert, Update) turn each child list into a DataTable sent as a table-valued parameter.
 * The sale and import paths send a narrower, flat set of values. In most save paths an optional
 * text value is added only when it is non-empty, so an absent parameter reaches the command
 * instead of an empty string.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.General;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RalsaZo.DataAccess.Person
{
    /// <summary>
    /// Keeps no state beyond the two constructor arguments. Each method builds a fresh
    /// DynamicParameters set, so calls do not affect one another through this object.
    /// </summary>
    public class ClientDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every method sends as the install key (named installID, or
        /// InstallID in ClientAddressListByPersonID). Get also hands it to the bank and
        /// document-type data-access objects it creates.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed to every Database call and to the helper data-access objects that Get creates.
        /// InsertForSale and UpdateForSale also write their timing messages to it directly.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Stores both dependencies without checking them. A null installAttributes fails only on
        /// the first call that reads ClientId.
        /// </summary>
        public ClientDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Client Get(int clientID)
        {
            DynamicParameters param = new DynamicParameters();
            // The install key comes first in every parameter set in this class; the record IDs
            // passed in are always used together with it.
            param.Add("installID", installAttributes.ClientId);
            param.Add("clientID", clientID);

            // The eight type arguments give the row types of the result sets that ClientGet
            // returns, read below as Result1 through Result8. They are: client, addresses,
            // contacts, bank details, documents, financial events, client type and Pix keys.
            var multi = Database.QueryMultiple<Client, ClientAddress, ClientContact, ClientBankDetails, ClientDocument, FinancialEvent, ClientType, PersonPixKey>("ClientGet", param, logger, 180);

            // Only the first row of the first set is used, and any extra client rows are ignored.
            Client model = multi.Result1.FirstOrDefault();

            // If ClientGet returns no client row, null is returned.
            if (model == null)
                return null;
            // The child lists are assigned exactly as returned, with no filtering by ClientID
            // here. Whatever rows ClientGet puts in these sets become the client's lists.
            model.ClientAddressList = multi.Result2;
            model.ClientContactList = multi.Result3;
            model.ClientBankDetailsList = multi.Result4;
            model.ClientDocumentList = multi.Result5;
            model.ClientFinancialEventList = multi.Result6;
            // Only the first client-type row is kept. If that set is empty, ClientType gets the
            // default value.
            model.ClientType = multi.Result7.FirstOrDefault();
            model.ClientPixKeyList = multi.Result8;

            // The full bank list is fetched once, and only when the client has bank details, so
            // clients without them cost no extra call. Each detail is then matched by BankID.
            // Example: with details for BankID 1 and 999, the first gets bank 1, and the second
            // gets a null Bank if no listed bank has ID 999.
            if (model.ClientBankDetailsList.Count > 0)
            {
                List<Bank> listBank = new Financial.BankDataAccess(installAttributes, logger).List(false);
                foreach (ClientBankDetails bank in model.ClientBankDetailsList)
                {
                    bank.Bank = listBank.FirstOrDefault(x => x.BankID == bank.BankID);
                }
            }
            // Documents follow the same pattern: one DocumentTypeDataAccess.List call, then each
            // document's DocumentType is set by matching DocumentTypeID, or to null when nothing
            // matches.
            if (model.ClientDocumentList.Count > 0)
            {
                List<DocumentType> listDocumentType = new DocumentTypeDataAccess(installAttributes, logger).List();
                foreach (ClientDocument document in model.ClientDocumentList)
                {
                    document.DocumentType = listDocumentType.FirstOrDefault(x => x.DocumentTypeID == document.DocumentTypeID);
                }
            }


            // The client is returned with its children attached, and with bank and document-type
            // references resolved as far as the lookups allowed.
            return model;
        }

        /// <summary>
        /// Returns every client of the install from ClientList, with no paging and no filters,
        /// mapped to Client.
        /// </summary>
        public List<Client> List()
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);

            return Database.Query<Client>("ClientList", param, logger);
        }

        /// <summary>
        /// Builds a filter set where only the supplied values become parameters; an omitted filter
        /// is absent, not sent as null or empty. Example: GetPagedList(2, 20, cpf: "") sends only
        /// installID, page and pageSize. page and pageSize are sent twice: in the parameters and as
        /// arguments to ExecutePagedList.
        /// </summary>
        public PagedList<Client> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? clientTypeID = null, int? isBlocked = null, bool? hasEmail = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // An empty search term is treated the same as null, so it never filters the list down
            // to no match.
            if (!String.IsNullOrEmpty(searchTerm))
                parameters.Add("SearchTerm", searchTerm);

            if (!String.IsNullOrEmpty(cpf))
                parameters.Add("Cpf", cpf);

            if (!String.IsNullOrEmpty(cnpj))
                parameters.Add("Cnpj", cnpj);

            if (!String.IsNullOrEmpty(phone))
                parameters.Add("Phone", phone);

            if (!String.IsNullOrEmpty(email))
                parameters.Add("Email", email);

            if (clientTypeID.HasValue)
                parameters.Add("ClientTypeID", clientTypeID);

            // isBlocked is an int? and is passed through as given, with no conversion.
            if (isBlocked.HasValue)
                parameters.Add("IsBlocked", isBlocked);

            // hasEmail is converted to 1 for true and 0 for false. Null sends no parameter, so
            // false (0) and null are different filters.
            if (hasEmail.HasValue)
                parameters.Add("HasEmail", hasEmail.Value ? 1 : 0);

            // The page arguments are given again to the paging helper, which builds the returned
            // PagedList.
            return Database.ExecutePagedList<Client>("ClientPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Creates a client and all its child rows in one ClientInsert call. The child DataTables
        /// are built first, so every list, even a null one, becomes a table parameter.
        /// </summary>
        public void Insert(Client client)
        {
            // Client Address
            DataTable dtClientAddressList = CreateClientAddressListParameter(client.ClientAddressList);

            // Client Contact
            DataTable dtClientContactList = CreateClientContactListParameter(client.ClientContactList);

            // Client Document
            DataTable dtClientDocumentList = CreateClientDocumentListParameter(client.ClientDocumentList);

            // Client Bank Details
            DataTable dtClientBankDetails = CreateClientBankDetailsListParameter(client.ClientBankDetailsList);

            // Client Pix Key
            DataTable dtClientPixKeyList = CreateClientPixKeyListParameter(client.ClientPixKeyList);

            // Client History
            DataTable dtClientHistory = CreateClientHistoryListParameter(client.ClientHistoryList);

            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientTypeID", client.ClientTypeID);

            param.Add("CreditLimit", client.CreditLimit);

            // The entity type is sent as its integer enum value, not its name.
            param.Add("PersonEntityType", (int)client.PersonEntityType);
            param.Add("OfficialName", client.OfficialName);

            // Insert always generates a new OfflineID and ignores any value already on the client.
            // Update, by contrast, keeps an existing one.
            param.Add("OfflineID", Guid.NewGuid().ToString());

            // Optional text fields such as Name and Observation are added only when non-empty. An
            // empty string therefore reaches ClientInsert as a missing parameter, not as an empty
            // value.
            if (!String.IsNullOrEmpty(client.Name))
                param.Add("Name", client.Name);

            if (!String.IsNullOrEmpty(client.Observation))
                param.Add("Observation", client.Observation);

            // These four flags are always sent, whatever their value.
            param.Add("FinalConsumer", client.FinalConsumer);
            param.Add("RuralProducer", client.RuralProducer);
            param.Add("WithholdingIss", client.WithholdingIss);
            param.Add("Blocked", client.Blocked);

            if (!String.IsNullOrEmpty(client.Phone))
                param.Add("Phone", client.Phone);

            if (!String.IsNullOrEmpty(client.Email))
                param.Add("Email", client.Email);

            if (!String.IsNullOrEmpty(client.Mobile))
                param.Add("Mobile", client.Mobile);

            if (!String.IsNullOrEmpty(client.Site))
                param.Add("Site", client.Site);

            if (!String.IsNullOrEmpty(client.FiscalRecipientEmail))
                param.Add("FiscalRecipientEmail", client.FiscalRecipientEmail);

            // Only the fields of the client's entity type are sent. An Individual sends the CPF,
            // personal document and gender fields; any other type sends the company fields below.
            // Values set for the other kind are dropped: a Cnpj on an Individual client is never
            // sent.
            if (client.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!String.IsNullOrEmpty(client.Cpf))
                    param.Add("Cpf", client.Cpf);

                if (!String.IsNullOrEmpty(client.DocumentNumber))
                    param.Add("DocumentNumber", client.DocumentNumber);

                if (!String.IsNullOrEmpty(client.DocumentIssuer))
                    param.Add("DocumentIssuer", client.DocumentIssuer);

                if (!String.IsNullOrEmpty(client.DocumentState))
                    param.Add("DocumentState", client.DocumentState);

                param.Add("PersonGender", client.PersonGender);

                // Birthday is sent as a yyyy-MM-dd string, not as a date value, and in this method
                // only for Individual clients.
                if (client.Birthday != null)
                    param.Add("Birthday", client.Birthday.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                // For non-individual clients, IcmsContributorTypeID is always sent, even when
                // unset.
                param.Add("IcmsContributorTypeID", client.IcmsContributorTypeID);
                if (!String.IsNullOrEmpty(client.Cnpj))
                    param.Add("Cnpj", client.Cnpj);

                if (!String.IsNullOrEmpty(client.Ie))
                    param.Add("Ie", client.Ie);

                if (!String.IsNullOrEmpty(client.Im))
                    param.Add("Im", client.Im);
            }

            // Each child table is bound to its named table type. The table-valued parameter is
            // matched to the type by column position, so the column order in each Create helper
            // must follow that type.
            param.Add("ClientAddressList", Database.GetTableValueParameter(dtClientAddressList, "dbo.ClientAddressTableType"));
            param.Add("ClientContactList", Database.GetTableValueParameter(dtClientContactList, "dbo.ClientContactTableType"));
            param.Add("ClientBankDetailsList", Database.GetTableValueParameter(dtClientBankDetails, "dbo.ClientBankDetailsTableType"));
            param.Add("ClientPixKeyList", Database.GetTableValueParameter(dtClientPixKeyList, "dbo.ClientPixKeyTableType"));
            param.Add("ClientDocumentList", Database.GetTableValueParameter(dtClientDocumentList, "dbo.ClientDocumentTableType"));
            param.Add("ClientHistoryList", Database.GetTableValueParameter(dtClientHistory, "dbo.ClientHistoryTableType"));

            // The scalar result of ClientInsert is taken as the new client's ID.
            int ClientID = Database.ExecuteScalar("ClientInsert", param, logger);

            // The new ID is written back onto the caller's object, so callers read it from
            // client.ClientID; nothing is returned.
            client.ClientID = ClientID;
        }

        /// <summary>
        /// Sends the whole client, including every child list as a table parameter, to
        /// ClientUpdate. The parameters match Insert except that ClientID is added and OfflineID is
        /// handled differently; no ID is read back.
        /// </summary>
        public void Update(Client client)
        {
            // Client Address
            DataTable dtClientAddressList = CreateClientAddressListParameter(client.ClientAddressList);

            // Client Contact
            DataTable dtClientContactList = CreateClientContactListParameter(client.ClientContactList);

            // Client Document
            DataTable dtClientDocumentList = CreateClientDocumentListParameter(client.ClientDocumentList);

            // Client Bank Details
            DataTable dtClientBankDetails = CreateClientBankDetailsListParameter(client.ClientBankDetailsList);

            // Client Pix Key
            DataTable dtClientPixKeyList = CreateClientPixKeyListParameter(client.ClientPixKeyList);

            // Client History
            DataTable dtClientHistory = CreateClientHistoryListParameter(client.ClientHistoryList);

            DynamicParameters param = new DynamicParameters();


            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientID", client.ClientID);
            param.Add("ClientTypeID", client.ClientTypeID);

            param.Add("CreditLimit", client.CreditLimit);

            param.Add("PersonEntityType", (int)client.PersonEntityType);
            param.Add("OfficialName", client.OfficialName);

            // An existing OfflineID is kept, and a missing or empty one is replaced with a new
            // GUID. ClientUpdate is therefore never sent an empty OfflineID.
            if (string.IsNullOrEmpty(client.OfflineID))
                param.Add("OfflineID", Guid.NewGuid().ToString());
            else
                param.Add("OfflineID", client.OfflineID);

            if (!String.IsNullOrEmpty(client.Name))
                param.Add("Name", client.Name);

            if (!String.IsNullOrEmpty(client.Observation))
                param.Add("Observation", client.Observation);

            param.Add("FinalConsumer", client.FinalConsumer);
            param.Add("RuralProducer", client.RuralProducer);
            param.Add("WithholdingIss", client.WithholdingIss);
            param.Add("Blocked", client.Blocked);

            if (!String.IsNullOrEmpty(client.Phone))
                param.Add("Phone", client.Phone);

            if (!String.IsNullOrEmpty(client.Email))
                param.Add("Email", client.Email);

            if (!String.IsNullOrEmpty(client.Mobile))
                param.Add("Mobile", client.Mobile);

            if (!String.IsNullOrEmpty(client.Site))
                param.Add("Site", client.Site);

            if (!String.IsNullOrEmpty(client.FiscalRecipientEmail))
                param.Add("FiscalRecipientEmail", client.FiscalRecipientEmail);

            // Uses the same entity-type split as Insert: fields of the other kind are not sent at
            // all.
            if (client.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!String.IsNullOrEmpty(client.Cpf))
                    param.Add("Cpf", client.Cpf);

                if (!String.IsNullOrEmpty(client.DocumentNumber))
                    param.Add("DocumentNumber", client.DocumentNumber);

                if (!String.IsNullOrEmpty(client.DocumentIssuer))
                    param.Add("DocumentIssuer", client.DocumentIssuer);

                if (!String.IsNullOrEmpty(client.DocumentState))
                    param.Add("DocumentState", client.DocumentState);

                param.Add("PersonGender", client.PersonGender);

                if (client.Birthday != null)
                    param.Add("Birthday", client.Birthday.Value.ToString("yyyy-MM-dd"));
            }
            else
            {
                param.Add("IcmsContributorTypeID", client.IcmsContributorTypeID);
                if (!String.IsNullOrEmpty(client.Cnpj))
                    param.Add("Cnpj", client.Cnpj);

                if (!String.IsNullOrEmpty(client.Ie))
                    param.Add("Ie", client.Ie);

                if (!String.IsNullOrEmpty(client.Im))
                    param.Add("Im", client.Im);
            }

            // Every child list is always sent, and an empty or null list goes as an empty table.
            param.Add("ClientAddressList", Database.GetTableValueParameter(dtClientAddressList, "dbo.ClientAddressTableType"));
            param.Add("ClientContactList", Database.GetTableValueParameter(dtClientContactList, "dbo.ClientContactTableType"));
            param.Add("ClientBankDetailsList", Database.GetTableValueParameter(dtClientBankDetails, "dbo.ClientBankDetailsTableType"));
            param.Add("ClientPixKeyList", Database.GetTableValueParameter(dtClientPixKeyList, "dbo.ClientPixKeyTableType"));
            param.Add("ClientDocumentList", Database.GetTableValueParameter(dtClientDocumentList, "dbo.ClientDocumentTableType"));
            param.Add("ClientHistoryList", Database.GetTableValueParameter(dtClientHistory, "dbo.ClientHistoryTableType"));

            // Nothing is read back: unlike Insert, the client's ID is already known.
            Database.Execute("ClientUpdate", param, logger, 180);
        }

        /// <summary>
        /// Deletes the client by its ID within the install. It runs no dependency check itself;
        /// ListDependencies is a separate call.
        /// </summary>
        public void Delete(int clientID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("clientID", clientID);

            Database.Execute("ClientDelete", param, logger, 180);
        }

        /// <summary>
        /// Returns the rows of ClientListDependencies for this client, one RecordDependencyItem per
        /// row.
        /// </summary>
        public List<RecordDependencyItem> ListDependencies(int clientID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("clientID", clientID);

            return Database.Query<RecordDependencyItem>("ClientListDependencies", param, logger);
        }

        /// <summary>
        /// Takes the same filters as GetPagedList, minus paging and hasEmail, and returns every
        /// match as a ClientXls row. Empty strings and nulls are omitted in the same way.
        /// </summary>
        public List<ClientXls> Export(string searchTerm = null, string cpf = null, string cnpj = null, string phone = null, string email = null, int? clientTypeID = null, int? isBlocked = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if (!String.IsNullOrEmpty(searchTerm))
                parameters.Add("SearchTerm", searchTerm);

            if (!String.IsNullOrEmpty(cpf))
                parameters.Add("Cpf", cpf);

            if (!String.IsNullOrEmpty(cnpj))
                parameters.Add("Cnpj", cnpj);

            if (!String.IsNullOrEmpty(phone))
                parameters.Add("Phone", phone);

            if (!String.IsNullOrEmpty(email))
                parameters.Add("Email", email);

            if (clientTypeID.HasValue)
                parameters.Add("ClientTypeID", clientTypeID);

            if (isBlocked.HasValue)
                parameters.Add("IsBlocked", isBlocked);

            // The second result set holds address rows, which are merged into the client rows
            // below.
            var multi = Database.QueryMultiple<ClientXls, ClientAddress>("ClientExport", parameters, logger, 180);

            List<ClientXls> result = multi.Result1;
            List<ClientAddress> address = multi.Result2;

            // Each client gets the first address whose ClientID matches, and only the seven fields
            // copied here. A client with no matching address keeps those fields unset. Each lookup
            // scans the whole address list, so the work grows with clients times addresses.
            foreach (var cli in result)
            {
                var clientAddress = address.Where(x => x.ClientID == cli.ClientID).FirstOrDefault();
                if (clientAddress != null)
                {
                    cli.Address = clientAddress.Address;
                    cli.Number = clientAddress.Number;
                    cli.Complement = clientAddress.Complement;
                    cli.District = clientAddress.District;
                    cli.City = clientAddress.City;
                    cli.State = clientAddress.State;
                    cli.Zipcode = clientAddress.Zipcode;
                }
            }

            // The list is returned with the address columns filled in wherever a match was found.
            return result;
        }

        /// <summary>
        /// Turns the address list into a DataTable for dbo.ClientAddressTableType. A null or empty
        /// list gives a table with all columns and no rows, so the parameter is still present.
        /// Rows.Add takes the values by position, so the object array must follow the column order
        /// declared above.
        /// </summary>
        private DataTable CreateClientAddressListParameter(List<ClientAddress> ClientAddressList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ClientAddressID", typeof(int));
            dt.Columns.Add("ClientID", typeof(int));
            dt.Columns.Add("AddressTypeID", typeof(int));
            dt.Columns.Add("AddressID", typeof(int));

            dt.Columns.Add("Address", typeof(string));
            dt.Columns.Add("Number", typeof(string));
            dt.Columns.Add("Complement", typeof(string));
            dt.Columns.Add("District", typeof(string));
            dt.Columns.Add("City", typeof(string));
            dt.Columns.Add("State", typeof(string));
            dt.Columns.Add("Country", typeof(string));
            dt.Columns.Add("Zipcode", typeof(string));
            dt.Columns.Add("CityIbgeCode", typeof(int));
            dt.Columns.Add("StateIbgeCode", typeof(int));
            dt.Columns.Add("IsActive", typeof(int));
            dt.Columns.Add("IsDefault", typeof(int));

            if (ClientAddressList != null && ClientAddressList.Count > 0)
                foreach (var item in ClientAddressList)
                    dt.Rows.Add(new object[] { item.ClientAddressID,
                                               item.ClientID,
                                               item.AddressTypeID, 
                                               item.AddressID, 
                                               item.Address,
                                               item.Number,
                                               item.Complement,
                                               item.District,
                                               item.City,
                                               item.State,
                                               item.Country,
                                               item.Zipcode,
                                               item.CityIbgeCode,
                                               item.StateIbgeCode,
                                               item.IsActive,
                                               item.IsDefault
                    });

            // The table holds one row per input address, unfiltered, including rows whose IDs are
            // still zero.
            return dt;
        }

        /// <summary>
        /// Same shape as the address helper: fixed columns, one positional row per contact, and an
        /// empty table for null or empty input.
        /// </summary>
        private DataTable CreateClientContactListParameter(List<ClientContact> ClientContactList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ClientContactID", typeof(int));
            dt.Columns.Add("ClientID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Role", typeof(string));
            dt.Columns.Add("Phone", typeof(string));
            dt.Columns.Add("Email", typeof(string));

            if (ClientContactList != null && ClientContactList.Count > 0)
                foreach (var item in ClientContactList)
                    dt.Rows.Add(new object[] { item.ClientContactID,
                                               item.ClientID,
                                               item.Name,
                                               item.Role,
                                               item.Phone,
                                               item.Email
                    });

            return dt;
        }

        /// <summary>
        /// Builds the document table in the same way: five columns in fixed order, one row per
        /// document, and an empty table when the list is null or empty.
        /// </summary>
        private DataTable CreateClientDocumentListParameter(List<ClientDocument> ClientDocumentList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ClientDocumentID", typeof(int));
            dt.Columns.Add("ClientID", typeof(int));
            dt.Columns.Add("DocumentTypeID", typeof(int));
            dt.Columns.Add("Document", typeof(string));
            dt.Columns.Add("DocumentUrl", typeof(string));

            if (ClientDocumentList != null && ClientDocumentList.Count > 0)
                foreach (var item in ClientDocumentList)
                    dt.Rows.Add(new object[] { item.ClientDocumentID,
                                               item.ClientID,
                                               item.DocumentTypeID,
                                               item.Document,
                                               item.DocumentUrl
                    });

            return dt;
        }

        /// <summary>
        /// Builds the bank-details table in the same way. Agency and account digits are kept as
        /// separate string columns, as they are on the model.
        /// </summary>
        private DataTable CreateClientBankDetailsListParameter(List<ClientBankDetails> ClientBankDetailsList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ClientBankDetailsID", typeof(int));
            dt.Columns.Add("ClientID", typeof(int));
            dt.Columns.Add("BankID", typeof(int));
            dt.Columns.Add("AgencyNumber", typeof(string));
            dt.Columns.Add("AgencyDigit", typeof(string));
            dt.Columns.Add("AccountNumber", typeof(string));
            dt.Columns.Add("AccountDigit", typeof(string));

            if (ClientBankDetailsList != null && ClientBankDetailsList.Count > 0)
                foreach (var item in ClientBankDetailsList)
                    dt.Rows.Add(new object[] { item.ClientBankDetailsID,
                                               item.ClientID,
                                               item.BankID,
                                               item.AgencyNumber,
                                               item.AgencyDigit,
                                               item.AccountNumber,
                                               item.AccountDigit
                    });

            return dt;
        }
        
        /// <summary>
        /// Builds the Pix key table with three columns and no ClientID column, unlike the other
        /// helpers. When the list is null, the null-conditional operator skips the whole chain and
        /// leaves an empty table. Otherwise each key adds one row of ID, value and type.
        /// </summary>
        private DataTable CreateClientPixKeyListParameter(List<PersonPixKey> pixKeyList)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("PersonPixKeyID", typeof(Int32));
            tb.Columns.Add("PixKeyValue", typeof(string));
            tb.Columns.Add("PixKeyTypeID", typeof(Int32));

            pixKeyList
                ?.Where(x => pixKeyList.Any())
                .ToList()
                .ForEach(x => tb.Rows.Add(x.PersonPixKeyID, x.PixKeyValue, x.PixKeyType));

            // The table is returned with its columns even when no rows were added.
            return tb;
        }

        /// <summary>
        /// Builds the history table, but only some entries become rows.
        /// </summary>
        private DataTable CreateClientHistoryListParameter(List<ClientHistory> ClientHistoryList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ClientHistoryID", typeof(int));
            dt.Columns.Add("ClientID", typeof(int));
            dt.Columns.Add("Observation", typeof(string));
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("HistoryStatus", typeof(int));

            // The filter drops any negative ClientHistoryID, and keeps an entry with ID 0 only
            // when its HistoryStatus, cast to int, is above zero. Examples: ID -1 is dropped; ID 0
            // with status 0 is dropped; ID 0 with status 2 is kept; ID 7 with any status is kept.
            if (ClientHistoryList != null && ClientHistoryList.Count > 0)
                foreach (var item in ClientHistoryList.Where(x => x.ClientHistoryID >= 0 && (x.ClientHistoryID > 0 || (int)x.HistoryStatus > 0)))
                    dt.Rows.Add(new object[] { item.ClientHistoryID,
                                               item.ClientID,
                                               item.Observation,
                                               item.Date,
                                               item.HistoryStatus
                    });

            return dt;
        }

        /// <summary>
        /// Pages one client's history. It defaults to page 1 with 5 entries, unlike the client
        /// list's 20.
        /// </summary>
        public PagedList<ClientHistory> GetClientHistoryPagedList(int clientID, int page = 1, int pageSize = 5)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            parameters.Add("ClientID", clientID);

            // The client's ID is sent alongside the paging values, so only that client's history
            // is paged.
            return Database.ExecutePagedList<ClientHistory>("ClientHistoryPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Passes searchTerm unchanged, even when null or empty, unlike the paged search, which
        /// omits an empty term.
        /// </summary>
        public List<Client> Autocomplete(string searchTerm)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("SearchTerm", searchTerm);

            return Database.Query<Client>("ClientAutocomplete", param, logger);
        }

        /// <summary>
        /// Looks up the client's document of the given type through ClientGetDocumentByTypeID,
        /// reading at most a single row.
        /// </summary>
        public ClientDocument GetDocumentByTypeID(int clientID, int documentTypeID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("clientID", clientID);
            param.Add("documentTypeID", documentTypeID);

            return Database.QuerySingleOrDefault<ClientDocument>("ClientGetDocumentByTypeID", param, logger);
        }

        /// <summary>
        /// Saves one address outside the full client save and returns the scalar result as an int.
        /// Every field is sent as it is, including nulls. AddressTypeID, AddressID, IsActive and
        /// IsDefault are not sent.
        /// </summary>
        public int SaveAddress(ClientAddress clientAddress)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientAddressID", clientAddress.ClientAddressID);
            param.Add("ClientID", clientAddress.ClientID);
            param.Add("Address", clientAddress.Address);
            param.Add("Number", clientAddress.Number);
            param.Add("Complement", clientAddress.Complement);
            param.Add("District", clientAddress.District);
            param.Add("City", clientAddress.City);
            param.Add("State", clientAddress.State);
            param.Add("Country", clientAddress.Country);
            param.Add("Zipcode", clientAddress.Zipcode);
            param.Add("CityIbgeCode", clientAddress.CityIbgeCode);
            param.Add("StateIbgeCode", clientAddress.StateIbgeCode);

            // The int returned here is the command's scalar result, passed straight to the caller.
            return Database.ExecuteScalar("ClientSaveAddress", param, logger);
        }

        /// <summary>
        /// Sends the same values as SaveAddress plus the SaleOrderID, to ClientSaveAddressFromSale.
        /// </summary>
        public int SaveAddressFromSale(ClientAddress clientAddress, int saleOrderID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientAddressID", clientAddress.ClientAddressID);
            param.Add("ClientID", clientAddress.ClientID);
            param.Add("Address", clientAddress.Address);
            param.Add("Number", clientAddress.Number);
            param.Add("Complement", clientAddress.Complement);
            param.Add("District", clientAddress.District);
            param.Add("City", clientAddress.City);
            param.Add("State", clientAddress.State);
            param.Add("Country", clientAddress.Country);
            param.Add("Zipcode", clientAddress.Zipcode);
            param.Add("CityIbgeCode", clientAddress.CityIbgeCode);
            param.Add("StateIbgeCode", clientAddress.StateIbgeCode);
            param.Add("SaleOrderID", saleOrderID);

            return Database.ExecuteScalar("ClientSaveAddressFromSale", param, logger);
        }
        /// <summary>
        /// Sends the same values as SaveAddress plus the address's OfflineID, to
        /// ClientSaveAddressFromSync.
        /// </summary>
        public int SaveAddressFromSync(ClientAddress clientAddress)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientAddressID", clientAddress.ClientAddressID);
            param.Add("ClientID", clientAddress.ClientID);
            param.Add("Address", clientAddress.Address);
            param.Add("Number", clientAddress.Number);
            param.Add("Complement", clientAddress.Complement);
            param.Add("District", clientAddress.District);
            param.Add("City", clientAddress.City);
            param.Add("State", clientAddress.State);
            param.Add("Country", clientAddress.Country);
            param.Add("Zipcode", clientAddress.Zipcode);
            param.Add("CityIbgeCode", clientAddress.CityIbgeCode);
            param.Add("StateIbgeCode", clientAddress.StateIbgeCode);
            param.Add("OfflineID", clientAddress.OfflineID);

            return Database.ExecuteScalar("ClientSaveAddressFromSync", param, logger);
        }

        /// <summary>
        /// clientID is optional. When it is null, no ClientID parameter is sent and the lookup uses
        /// only AddressID and the install key.
        /// </summary>
        public ClientAddress GetAddress(int addressID, int? clientID = null)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("AddressID", addressID);
            if (clientID.HasValue)
                param.Add("ClientID", clientID.Value);

            return Database.QuerySingleOrDefault<ClientAddress>("ClientGetAddress", param, logger);
        }

        /// <summary>
        /// Finds an address by its OfflineID string within the install, the key that
        /// SaveAddressFromSync sends.
        /// </summary>
        public ClientAddress GetAddressByOfflineID(string offlineId)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("offlineId", offlineId);

            return Database.QuerySingleOrDefault<ClientAddress>("ClientGetAddressByOfflineID", param, logger);
        }

        /// <summary>
        /// Finds an address by its ClientAddressID alone, with no ClientID filter.
        /// </summary>
        public ClientAddress GetAddressByClientAddressID(int clientAddressID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientAddressID", clientAddressID);

            return Database.QuerySingleOrDefault<ClientAddress>("ClientGetAddressByClientAddressID", param, logger);
        }

        /// <summary>
        /// Overwrites the client's fiscal identity fields in one call. Unlike Update, it sends
        /// every argument, even null or empty ones, and it includes Suframa, which the other save
        /// paths do not send.
        /// </summary>
        public void UpdateFiscalInfo(int clientID, string officialName, int personEntityType, string cpf, string documentNumber, string cnpj, string ie, string suframa)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientID", clientID);
            param.Add("OfficialName", officialName);
            param.Add("PersonEntityType", personEntityType);
            param.Add("Cpf", cpf);
            param.Add("DocumentNumber", documentNumber);
            param.Add("Cnpj", cnpj);
            param.Add("Ie", ie);
            param.Add("Suframa", suframa);

            Database.Execute("ClientUpdateFiscalInfo", param, logger, 180);
        }

        /// <summary>
        /// Looks for a different client that holds the same document. A result of 0 means no match,
        /// and a result equal to clientID is the client being checked; both return null. Example:
        /// checking client 42, a result of 42 or 0 returns null, while 17 returns Get(17), the
        /// conflicting client, fully loaded.
        /// </summary>
        public Client CheckExists(int clientID, int personEntityType, string cpf, string cnpj)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("PersonEntityType", personEntityType);
            param.Add("Cpf", cpf);
            param.Add("Cnpj", cnpj);
            param.Add("PersonID", clientID);

            var clientIDFound = Database.QueryFirstOrDefault<int>("ClientCheckExists", param, logger, CommandType.StoredProcedure);

            // Comparing with clientID lets a client being edited match itself without being
            // reported as a duplicate.
            if (clientIDFound == clientID || clientIDFound == 0)
                return null;

            return Get(clientIDFound);
        }


        /// <summary>
        /// Works like CheckExists but with no ID to exclude: any non-zero match is loaded through
        /// Get.
        /// </summary>
        public Client CheckExistsByDocument(int personEntityType, string cpf, string cnpj)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("PersonEntityType", personEntityType);
            param.Add("Cpf", cpf);
            param.Add("Cnpj", cnpj);

            var clientIDFound = Database.QueryFirstOrDefault<int>("ClientCheckExistsByDocument", param, logger, CommandType.StoredProcedure);

            // A zero ID is treated as no client having that document.
            if (clientIDFound == 0)
                return null;

            return Get(clientIDFound);
        }



        public Client GetForSale(int clientID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("clientID", clientID);

            // ClientGetForSale returns the client followed by its addresses. Like Get, this
            // method returns null when no client is found.
            var multi = Database.QueryMultiple<Client, ClientAddress>("ClientGetForSale", param, logger, 180);

            // Only addresses are attached here; the other lists that Get fills are left as the
            // model sets them.
            Client model = multi.Result1.FirstOrDefault();

            if (model != null)
            {
                model.ClientAddressList = multi.Result2;
            }

            return model;
        }

        /// <summary>
        /// Creates a client during a sale, with a reduced set of fields and only the address table,
        /// and returns the new ID through client.ClientID. Document values are skipped when blank,
        /// whitespace-only or exactly "0". A "0" CPF is therefore treated like no CPF.
        /// </summary>
        public void InsertForSale(Client client, bool? checkDocumentDuplicity = null)
        {
            // Client Address
            DataTable dtClientAddressList = CreateClientAddressListParameter(client.ClientAddressList);

            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("CreditLimit", client.CreditLimit);

            param.Add("PersonEntityType", (int)client.PersonEntityType);
            param.Add("OfficialName", client.OfficialName);

            // IcmsContributorTypeID is sent for every entity type here, whereas Insert sends it
            // only for non-individual clients.
            param.Add("IcmsContributorTypeID", client.IcmsContributorTypeID);

            if (!String.IsNullOrWhiteSpace(client.Phone))
                param.Add("Phone", client.Phone);

            if (!String.IsNullOrWhiteSpace(client.Mobile))
                param.Add("Mobile", client.Mobile);

            if (!String.IsNullOrWhiteSpace(client.Email))
                param.Add("Email", client.Email);

            // The parameter name is spelled FiscalRecepientEmail here, unlike in Insert and
            // Update. Dapper binds by name, so this spelling decides which command parameter gets
            // the value.
            if (!String.IsNullOrWhiteSpace(client.FiscalRecipientEmail))
                param.Add("FiscalRecepientEmail", client.FiscalRecipientEmail);

            if (client.PersonEntityType == PersonEntityTypesEnum.Individual)
            {
                if (!String.IsNullOrWhiteSpace(client.Cpf) && !client.Cpf.Equals("0"))
                    param.Add("Cpf", client.Cpf);

                if (!String.IsNullOrWhiteSpace(client.DocumentNumber) && !client.DocumentNumber.Equals("0"))
                    param.Add("DocumentNumber", client.DocumentNumber);
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(client.Cnpj) && !client.Cnpj.Equals("0"))
                    param.Add("Cnpj", client.Cnpj);

                if (!String.IsNullOrWhiteSpace(client.Ie) && !client.Ie.Equals("0"))
                    param.Add("Ie", client.Ie);
            }

            // OfflineID is passed through only when given, and no GUID is generated here, unlike
            // Insert and Update.
            if (!String.IsNullOrWhiteSpace(client.OfflineID))
                param.Add("offlineID", client.OfflineID);

            // Birthday is sent for any entity type here, still formatted as yyyy-MM-dd.
            if (client.Birthday != null)
                param.Add("Birthday", client.Birthday.Value.ToString("yyyy-MM-dd"));

            // checkDocumentDuplicity is added only when the caller sets it; null sends no
            // parameter at all.
            if (checkDocumentDuplicity != null)
                param.Add("checkDocumentDuplicity", checkDocumentDuplicity);


            param.Add("ClientAddressList", Database.GetTableValueParameter(dtClientAddressList, "dbo.ClientAddressTableType"));

            // The stopwatch wraps only the database call, so the logged milliseconds exclude
            // building the parameters.
            Stopwatch sw = Stopwatch.StartNew();

            // The scalar result is taken as the new client's ID and included in the log message
            // below.
            int ClientID = Database.ExecuteScalar("ClientInsertForSale", param, logger);

            sw.Stop();
            // Every insert through this path is logged with the new ID, the full parameter text
            // and the elapsed time, whether the call was fast or slow.
            logger.WriteMessage("Client.InsertForSale",
                $"New ClientID={ClientID} -- exec ClientInsertForSale ({Application.GetDapperParameteresText(param)})",
                MethodBase.GetCurrentMethod(),
                sw.ElapsedMilliseconds);

            // The ID is written back after logging, so a failing ExecuteScalar leaves
            // client.ClientID unchanged.
            client.ClientID = ClientID;
        }

        /// <summary>
        /// Updates a client during a sale, with the address table only. Unlike InsertForSale, it
        /// sends Cpf, DocumentNumber and Cnpj without looking at PersonEntityType, each skipped
        /// when blank or "0".
        /// </summary>
        public void UpdateForSale(Client client, bool? checkDocumentDuplicity = null)
        {
            // Client Address
            DataTable dtClientAddressList = CreateClientAddressListParameter(client.ClientAddressList);

            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientID", client.ClientID);
            param.Add("PersonEntityType", (int)client.PersonEntityType);
            param.Add("OfficialName", client.OfficialName);

            param.Add("CreditLimit", client.CreditLimit);

            param.Add("IcmsContributorTypeID", client.IcmsContributorTypeID);

            if (!String.IsNullOrWhiteSpace(client.Phone))
                param.Add("Phone", client.Phone);

            if (!String.IsNullOrWhiteSpace(client.Mobile))
                param.Add("Mobile", client.Mobile);

            if (!String.IsNullOrWhiteSpace(client.Email))
                param.Add("Email", client.Email);

            if (!String.IsNullOrWhiteSpace(client.FiscalRecipientEmail))
                param.Add("FiscalRecepientEmail", client.FiscalRecipientEmail);

            if (!String.IsNullOrWhiteSpace(client.Cpf) && !client.Cpf.Equals("0"))
                param.Add("Cpf", client.Cpf);

            if (!String.IsNullOrWhiteSpace(client.DocumentNumber) && !client.DocumentNumber.Equals("0"))
                param.Add("DocumentNumber", client.DocumentNumber);

            if (!String.IsNullOrWhiteSpace(client.Cnpj) && !client.Cnpj.Equals("0"))
                param.Add("Cnpj", client.Cnpj);

            // Ie is skipped only when blank; a value of "0" is sent here.
            if (!String.IsNullOrWhiteSpace(client.Ie))
                param.Add("Ie", client.Ie);

            if (client.Birthday != null)
                param.Add("Birthday", client.Birthday.Value.ToString("yyyy-MM-dd"));

            if (checkDocumentDuplicity != null)
                param.Add("checkDocumentDuplicity", checkDocumentDuplicity);

            // Blocked is sent as IsBlocked with 1 or 0, while Update sends it as Blocked with the
            // bool value.
            param.Add("IsBlocked", client.Blocked ? 1 : 0);

            param.Add("ClientAddressList", Database.GetTableValueParameter(dtClientAddressList, "dbo.ClientAddressTableType"));

            Stopwatch sw = Stopwatch.StartNew();

            // Timed and logged like InsertForSale, except that no ID is read back or logged.
            Database.Execute("ClientUpdateForSale", param, logger, 180);

            sw.Stop();
            logger.WriteMessage("Client.UpdateForSale",
                $"exec ClientUpdateForSale ({Application.GetDapperParameteresText(param)})",
                MethodBase.GetCurrentMethod(),
                sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Creates one client from an imported ClientXls row, with the address fields in the same
        /// flat call rather than a table. Several parameter names differ from the properties: Name
        /// as alternativeName, Address as addressStreet, IbgeCityCode as addressIbgeCityCode.
        /// </summary>
        public void InsertForImport(ClientXls client)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            param.Add("officialName", client.OfficialName);

            if (!string.IsNullOrEmpty(client.Name)) { param.Add("alternativeName", client.Name); }

            if (!string.IsNullOrEmpty(client.PersonGender)) { param.Add("personGender", client.PersonGender); }

            if (!string.IsNullOrEmpty(client.Cpf)) { param.Add("cpf", client.Cpf); }
            if (!string.IsNullOrEmpty(client.DocumentNumber)) { param.Add("documentNumber", client.DocumentNumber); }
            if (!string.IsNullOrEmpty(client.DocumentIssuer)) { param.Add("documentIssuer", client.DocumentIssuer); }
            if (!string.IsNullOrEmpty(client.DocumentState)) { param.Add("documentState", client.DocumentState); }

            // There is no entity-type split here: individual and company fields are each sent
            // whenever present.
            if (client.IcmsContributorTypeID != null) { param.Add("icmsContributorTypeID", client.IcmsContributorTypeID); }
            if (!string.IsNullOrEmpty(client.Cnpj)) { param.Add("cnpj", client.Cnpj); }
            if (!string.IsNullOrEmpty(client.Ie)) { param.Add("ie", client.Ie); }

            if (!string.IsNullOrEmpty(client.Phone)) { param.Add("phone", client.Phone); }
            if (!string.IsNullOrEmpty(client.Mobile)) { param.Add("mobile", client.Mobile); }
            if (!string.IsNullOrEmpty(client.Fax)) { param.Add("fax", client.Fax); }
            if (!string.IsNullOrEmpty(client.Email)) { param.Add("email", client.Email); }
            if (!string.IsNullOrEmpty(client.Site)) { param.Add("site", client.Site); }

            if (client.AddressID != null) { param.Add("addressID", client.AddressID); }
            if (client.ClientAddressID != null) { param.Add("clientAddressID", client.ClientAddressID); }
            if (!string.IsNullOrEmpty(client.Address)) { param.Add("addressStreet", client.Address); }
            if (!string.IsNullOrEmpty(client.Number)) { param.Add("addressNumber", client.Number); }
            if (!string.IsNullOrEmpty(client.Complement)) { param.Add("addressComplement", client.Complement); }
            if (!string.IsNullOrEmpty(client.District)) { param.Add("addressDistrict", client.District); }
            if (!string.IsNullOrEmpty(client.City)) { param.Add("addressCity", client.City); }
            if (!string.IsNullOrEmpty(client.State)) { param.Add("addressState", client.State); }
            if (!string.IsNullOrEmpty(client.Zipcode)) { param.Add("addressZipcode", client.Zipcode); }
            if (client.IbgeCityCode != null) { param.Add("addressIbgeCityCode", client.IbgeCityCode); }
            if (client.IbgeStateCode != null) { param.Add("addressIbgeStateCode", client.IbgeStateCode); }

            // The type ID is read from the nested ClientType object, so a row without one sends no
            // clientTypeID.
            if (client.ClientType != null) { param.Add("clientTypeID", client.ClientType.ClientTypeID); }
            // Birthday is a string on this model and is sent as it is, without the yyyy-MM-dd
            // formatting applied to Client.Birthday.
            if (!string.IsNullOrEmpty(client.Birthday)) { param.Add("birthDay", client.Birthday); }

            // The scalar result of ClientInsertForImportNew becomes client.ClientID, just as in
            // Insert.
            var clientID = Database.ExecuteScalar("ClientInsertForImportNew", param, logger);

            client.ClientID = clientID;
        }

        /// <summary>
        /// Sends the same values as InsertForImport plus clientID, to ClientUpdateForImportNew.
        /// </summary>
        public void UpdateForImport(ClientXls client)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add("installID", installAttributes.ClientId);
            // ClientID.Value throws InvalidOperationException when the row has no ID, so the ID
            // must be set before this call.
            param.Add("clientID", client.ClientID.Value);

            param.Add("officialName", client.OfficialName);

            if (!string.IsNullOrEmpty(client.Name)) { param.Add("alternativeName", client.Name); }

            if (!string.IsNullOrEmpty(client.PersonGender)) { param.Add("personGender", client.PersonGender); }

            if (!string.IsNullOrEmpty(client.Cpf)) { param.Add("cpf", client.Cpf); }
            if (!string.IsNullOrEmpty(client.DocumentNumber)) { param.Add("documentNumber", client.DocumentNumber); }
            if (!string.IsNullOrEmpty(client.DocumentIssuer)) { param.Add("documentIssuer", client.DocumentIssuer); }
            if (!string.IsNullOrEmpty(client.DocumentState)) { param.Add("documentState", client.DocumentState); }

            if (client.IcmsContributorTypeID != null) { param.Add("icmsContributorTypeID", client.IcmsContributorTypeID); }
            if (!string.IsNullOrEmpty(client.Cnpj)) { param.Add("cnpj", client.Cnpj); }
            if (!string.IsNullOrEmpty(client.Ie)) { param.Add("ie", client.Ie); }

            if (!string.IsNullOrEmpty(client.Phone)) { param.Add("phone", client.Phone); }
            if (!string.IsNullOrEmpty(client.Mobile)) { param.Add("mobile", client.Mobile); }
            if (!string.IsNullOrEmpty(client.Fax)) { param.Add("fax", client.Fax); }
            if (!string.IsNullOrEmpty(client.Email)) { param.Add("email", client.Email); }
            if (!string.IsNullOrEmpty(client.Site)) { param.Add("site", client.Site); }

            if (client.AddressID != null) { param.Add("addressID", client.AddressID); }
            if (client.ClientAddressID != null) { param.Add("clientAddressID", client.ClientAddressID); }
            if (!string.IsNullOrEmpty(client.Address)) { param.Add("addressStreet", client.Address); }
            if (!string.IsNullOrEmpty(client.Number)) { param.Add("addressNumber", client.Number); }
            if (!string.IsNullOrEmpty(client.Complement)) { param.Add("addressComplement", client.Complement); }
            if (!string.IsNullOrEmpty(client.District)) { param.Add("addressDistrict", client.District); }
            if (!string.IsNullOrEmpty(client.City)) { param.Add("addressCity", client.City); }
            if (!string.IsNullOrEmpty(client.State)) { param.Add("addressState", client.State); }
            if (!string.IsNullOrEmpty(client.Zipcode)) { param.Add("addressZipcode", client.Zipcode); }
            if (client.IbgeCityCode != null) { param.Add("addressIbgeCityCode", client.IbgeCityCode); }
            if (client.IbgeStateCode != null) { param.Add("addressIbgeStateCode", client.IbgeStateCode); }

            if (client.ClientType != null) { param.Add("clientTypeID", client.ClientType.ClientTypeID); }
            if (!string.IsNullOrEmpty(client.Birthday)) { param.Add("birthDay", client.Birthday); }


            // Nothing is read back; the row keeps the ClientID it came with.
            Database.Execute("ClientUpdateForImportNew", param, logger, 180);
        }

        /// <summary>
        /// Removes one address, matched by both ClientAddressID and ClientID within the install,
        /// and returns the scalar result as an int.
        /// </summary>
        public int DeleteAddress(int clientID, int clientAddressID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("ClientAddressID", clientAddressID);
            param.Add("ClientID", clientID);

            return Database.ExecuteScalar("ClientAddressDelete", param, logger);
        }

        /// <summary>
        /// Lists the addresses for a person ID, sending the install key as InstallID and the ID as
        /// PersonID.
        /// </summary>
        public List<ClientAddress> ClientAddressListByPersonID(int personID)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("PersonID", personID);

            return Database.Query<ClientAddress>("ClientAddressListByPersonID", param, logger);
        }

        /// <summary>
        /// Private nested type that holds a single Message string.
        /// </summary>
        private class MessagesImportaValidationMessage
        {
            public string Message { get; set; }
        }
    }
}
