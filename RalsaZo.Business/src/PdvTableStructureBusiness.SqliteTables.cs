/*
 * Builds an in-memory description of a local SQLite schema as a list of TableStructure objects.
 * Each is created from a TablesEnum value and given TableColumnDefinition entries, where Name is a
 * column name and FullType is that column's SQLite type and constraint clause. The method opens no
 * connection and keeps no fields, so every call yields a new, independent list. The TablesEnum
 * value passed to each constructor identifies a structure, not the region label or variable name
 * around it. No FullType uses REFERENCES or CHECK, so links between tables rest only on matching
 * values, and the schema itself never enforces them.
 */
using System.Collections.Generic;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business
{
    public partial class PdvTableStructureBusiness
    {
        /// <summary>
        /// Takes no input and cannot return null. The returned list holds the structures in the
        /// order of the listTableStructure.Add calls below, from Companies first to SubCategories
        /// last. The same SQLite rules recur throughout. A NOT NULL column with no DEFAULT must be
        /// given a value on insert. A DEFAULT applies only when the insert leaves the column out.
        /// An explicit NULL written into a NOT NULL column normally fails even when a DEFAULT
        /// exists.
        /// </summary>
        public List<TableStructure> ListTableStructure()
        {
            // Starts empty on each call, so structures from an earlier call never appear here, and
            // callers may change the returned list without affecting the next call.
            List<TableStructure> listTableStructure = new List<TableStructure>();

            #region Pdv

            // Companies holds company-wide settings as one wide row: text identity fields,
            // flag-like INTEGER columns, provider names and messages, and free-form TEXT such as
            // ConfigJson. Only ID, Name, CNPJ, Domain and OmegaID are NOT NULL without a default,
            // so an insert that omits any of those five fails. Every other column either accepts
            // NULL or falls back to its DEFAULT.
            TableStructure TableStructurePdv = new TableStructure(TablesEnum.Companies);
            // A TEXT primary key is unique but, unlike an INTEGER one, does not alias the rowid.
            // SQLite does not make non-INTEGER primary keys NOT NULL by itself, so the explicit
            // NOT NULL is what rejects rows with a NULL ID. Many structures below repeat this ID
            // clause.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "CNPJ", FullType = "TEXT NOT NULL" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "IE", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "IM", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "UF", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "Domain", FullType = "TEXT NOT NULL" });
            // OmegaID is INTEGER NOT NULL with no DEFAULT, so it must be supplied on every insert.
            // A value of 0 is accepted; only NULL or omission is rejected.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "OmegaID", FullType = "INTEGER NOT NULL" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "Logo", FullType = "TEXT" });
            // NOT NULL DEFAULT 0 lets an insert skip the column: leaving CreditProgramType out
            // stores 0. Passing an explicit NULL fails the NOT NULL constraint instead of falling
            // back to 0. Many of the numeric settings that follow use the same clause.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "CreditProgramType", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "AdditionalInformationNfce", FullType = "TEXT" });
            // ConfigJson is plain TEXT, so SQLite stores any string there and does not check that
            // it is well-formed JSON.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConfigJson", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "AlternativeName", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "Email", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "IeSt", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "Phone", FullType = "TEXT" });
            // FLOAT gives REAL affinity, so an integer written here reads back as a floating
            // value: 10 comes back as 10.0. The column is nullable, so an unset maximum is NULL
            // rather than 0.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "MaxDiscount", FullType = "FLOAT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfePrintOrientation", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "IdTaxRegime", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "CrtNumber", FullType = "INTEGER NOT NULL DEFAULT 0" });
            // UseNfe, UseNfse and UseNfce, and the enabled flags after them, are plain INTEGER
            // columns defaulting to 0. The schema does not limit them to 0 and 1, so any integer,
            // such as 2, is stored as given.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseNfe", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseNfse", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseNfce", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfeProviderEnabled", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfceProviderEnabled", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfseProviderEnabled", FullType = "INTEGER NOT NULL DEFAULT 0" });
            // Provider names and messages for the three document kinds are nullable TEXT kept
            // apart from the INTEGER enabled flags above, so a name can be stored whatever value
            // its flag holds.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfeProviderName", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfceProviderName", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfseProviderName", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfeProviderMessage", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfceProviderMessage", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfseProviderMessage", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "DesktopEnabled", FullType = "INTEGER NOT NULL DEFAULT 0" });
            // Port columns are INTEGER NOT NULL DEFAULT 0. A row written without a port stores 0
            // rather than NULL, so readers test for 0 to find an unset port.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "DesktopPort", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "DesktopVersion", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "A1Enabled", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "DesktopLocalServerIp", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "DesktopLocalServerPort", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "QRCodeNfceTokenID", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "QRCodeNfceTokenCsc", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "Certificate", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "CertificateNfeName", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "CertificateNfePassword", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "SendEmailNfe", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "SatSignature", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "SatActivationCode", FullType = "TEXT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "SatSerialNumber", FullType = "TEXT" });
            // IdSource is the only column in Companies whose default is 1 rather than 0, so a
            // Companies insert that omits it stores 1.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "IdSource", FullType = "INTEGER NOT NULL DEFAULT 1" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConsumptionLimit", FullType = "FLOAT" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "TefType", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseButtonGroupPrinter", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "CompanyPartnerConfig", FullType = "TEXT" });
            // ServerSyncDate is declared TEXT while SyncDate below is DATETIME. TEXT affinity
            // keeps what is written as text, but DATETIME gets SQLite's NUMERIC affinity, which
            // turns number-like text into a number. Writing '20' therefore gives the text '20'
            // here but the integer 20 in SyncDate.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "ServerSyncDate", FullType = "TEXT" });
            // SQLite has no date type. A DATETIME column stores the value in whatever form the
            // writer supplies, and a date string that is not a plain number stays text. Most
            // structures that follow carry a nullable SyncDate column too.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            // Unlike the flags above, UseServiceWaiterTip is BIT with no NOT NULL or DEFAULT, so
            // omitting it stores NULL. BIT gets NUMERIC affinity and does not restrict values to 0
            // and 1.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseServiceWaiterTip", FullType = "BIT" });
            // TipPercentage is a nullable INTEGER. A fractional value such as 12.5 is kept as a
            // real number, because INTEGER affinity only converts values it can change without
            // loss.
            TableStructurePdv.ColumnDefitions.Add(new TableColumnDefinition { Name = "TipPercentage", FullType = "INTEGER" });

            // Appended before any other structure, so Companies is always the first element of the
            // returned list.
            listTableStructure.Add(TableStructurePdv);

            #endregion

            #region Address

            // In CompanyAddresses only ID is required. Every other column, including the numeric
            // city, state and country codes, is nullable with no default, so a partly filled
            // address inserts without error.
            TableStructure TableStructureAddress = new TableStructure(TablesEnum.CompanyAddresses);
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Address", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Number", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Complement", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Quarter", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "ZipCode", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityName", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateName", FullType = "TEXT" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryName", FullType = "TEXT" });
            // IsAddressCodeFilled is a nullable INTEGER flag with no default. A row that never
            // sets it holds NULL, which compares differently from an explicit 0: a filter on = 0
            // skips it.
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsAddressCodeFilled", FullType = "INTEGER" });
            // CityID, StateID and CountryID share their names and INTEGER type with the keys of
            // Cities, States and Countries. With no REFERENCES clause, SQLite accepts any integer
            // here, including one with no matching row.
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityID", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateID", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryID", FullType = "INTEGER" });
            // The city, state and country codes are stored beside the IDs and names, so an address
            // row holds them itself rather than only through Cities, States or Countries.
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityIbgeCode", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CitySiafiCode", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateIbgeCode", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryBacenCode", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsBillingAddress", FullType = "INTEGER" });
            TableStructureAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            // Appended second, directly after Companies.
            listTableStructure.Add(TableStructureAddress);

            #endregion

            #region TransactionNature

            // TransactionNatures is keyed by an INTEGER PRIMARY KEY, which in SQLite makes
            // TransactionNatureID an alias of the rowid. An insert that omits the key normally
            // gets the largest existing key plus one, so with keys 3 and 7 present the next is 8.
            TableStructure TableStrucutureTransactionNature = new TableStructure(TablesEnum.TransactionNatures);
            TableStrucutureTransactionNature.ColumnDefitions.Add(new TableColumnDefinition { Name = "TransactionNatureID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureTransactionNature.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStrucutureTransactionNature.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperationTypeID", FullType = "INTEGER" });
            TableStrucutureTransactionNature.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStrucutureTransactionNature);

            #endregion

            #region TransactionNatureTaxCfop

            // TransactionNatureTaxCfops carries TransactionNatureID and TaxCfopID as INTEGER link
            // columns. It also keeps TaxCfopCode as text, so the code can be read from this table
            // alone.
            TableStructure TableStrucutureTransactionNatureTaxCfop = new TableStructure(TablesEnum.TransactionNatureTaxCfops);
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "TransactionNatureTaxCfopID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCfopID", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCfopCode", FullType = "TEXT" });
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "TransactionNatureID", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            // NfceShow and NfceDefault are nullable INTEGER flags with no default. Rows that do
            // not set them hold NULL, and a filter such as NfceDefault = 1 skips them.
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfceShow", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfceDefault", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStrucutureTransactionNatureTaxCfop);

            #endregion

            #region TransactionNatureTaxCfopItem

            // TransactionNatureTaxCfopItems repeats TransactionNatureID, TaxCfopID and TaxCfopCode
            // and adds ItemID. Only the INTEGER key is unique, so the schema does not stop the
            // same combination of those values from appearing in two rows.
            TableStructure TableStrucutureTransactionNatureTaxCfopItem = new TableStructure(TablesEnum.TransactionNatureTaxCfopItems);
            TableStrucutureTransactionNatureTaxCfopItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TransactionNatureTaxCfopItemID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureTransactionNatureTaxCfopItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TransactionNatureID", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfopItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCfopID", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfopItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCfopCode", FullType = "TEXT" });
            TableStrucutureTransactionNatureTaxCfopItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "INTEGER" });
            TableStrucutureTransactionNatureTaxCfopItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStrucutureTransactionNatureTaxCfopItem);

            #endregion

            #region TaxCalculation

            // TaxCalculations is the widest numeric structure: rates and values are FLOAT with
            // REAL affinity, identifiers are INTEGER, and StartDate and EndDate are DATETIME.
            // Every column except the TaxCalcID key is nullable with no default, so a row can omit
            // any rate, and readers have to treat NULL separately from 0.
            TableStructure TableStrucutureTaxCalculation = new TableStructure(TablesEnum.TaxCalculations);
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCalcID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "NfTaxIcmsModeID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "InvoiceModelID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "ActivityCode", FullType = "TEXT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "OmegaID", FullType = "INTEGER" });
            // StartDate and EndDate are both nullable, so a row may lack either bound or both. No
            // constraint keeps StartDate before EndDate.
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "StartDate", FullType = "DATETIME" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "EndDate", FullType = "DATETIME" });
            // FLOAT columns hold binary floating-point values, so a rate like 0.1 is stored
            // approximately. Sums of many such values can differ from the exact decimal result in
            // the last digits.
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "Aliquote", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "AliquoteMode", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "FixedPrice", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "AliquoteSubstitution", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxationCode", FullType = "TEXT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxClassID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemTypeID", FullType = "INTEGER" });
            // StateID is stored alongside StateName, and TaxTributeID alongside TaxTributeName, so
            // each row carries both the number and the readable name.
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateName", FullType = "TEXT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxTributeID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxTributeName", FullType = "TEXT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCstID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCstCode", FullType = "TEXT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxCfopID", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "EffectiveReductionPercentual", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "EffectiveTaxAliquote", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "SubstituteTax", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "ExemptionAliquote", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxExemptionValue", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "ExemptionCode", FullType = "INTEGER" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "SubstReductionPercentual", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeferralAliquote", FullType = "FLOAT" });
            TableStrucutureTaxCalculation.ColumnDefitions.Add(new TableColumnDefinition { Name = "PricePreviouslyRetained", FullType = "FLOAT" });

            // Appended after the three transaction-nature structures and before the country, state
            // and city structures.
            listTableStructure.Add(TableStrucutureTaxCalculation);

            #endregion

            #region Country

            // Countries, States and Cities form a chain: a State row carries CountryID, and a City
            // row carries StateID, each an INTEGER like the parent's INTEGER PRIMARY KEY. In the
            // returned list they appear in that order, Countries, then States, then Cities.
            TableStructure TableStrucutureCountry = new TableStructure(TablesEnum.Countries);
            TableStrucutureCountry.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureCountry.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStrucutureCountry.ColumnDefitions.Add(new TableColumnDefinition { Name = "Acronym", FullType = "TEXT" });
            // INTEGER affinity turns number-like text into an integer, so a code written as the
            // text '00123' is stored as 123 and its leading zeros are lost.
            TableStrucutureCountry.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryBacenCode", FullType = "INTEGER" });
            TableStrucutureCountry.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStrucutureCountry);

            #endregion

            #region State

            // Each state row carries the CountryID of its country. StateIbgeCode is INTEGER, so
            // the same leading-zero loss as for CountryBacenCode applies to codes written as text.
            TableStructure TableStrucutureState = new TableStructure(TablesEnum.States);
            TableStrucutureState.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureState.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryID", FullType = "INTEGER" });
            TableStrucutureState.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStrucutureState.ColumnDefitions.Add(new TableColumnDefinition { Name = "Acronym", FullType = "TEXT" });
            TableStrucutureState.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateIbgeCode", FullType = "INTEGER" });
            TableStrucutureState.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStrucutureState);

            #endregion

            #region City

            // Each city row carries the StateID of its state. Because CityID is an INTEGER PRIMARY
            // KEY, an insert that supplies an existing CityID fails with a uniqueness error
            // instead of replacing the row.
            TableStructure TableStrucutureCity = new TableStructure(TablesEnum.Cities);
            TableStrucutureCity.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureCity.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateID", FullType = "INTEGER" });
            TableStrucutureCity.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStrucutureCity.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityIbgeCode", FullType = "INTEGER" });
            TableStrucutureCity.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStrucutureCity);

            #endregion

            #region User

            // Users keys rows by a TEXT ID and keeps OperatorID as a separate INTEGER. The text
            // columns use COLLATE NOCASE, so equality and ORDER BY on them ignore the case of
            // ASCII letters: a lookup for 'ana' matches 'Ana' and 'ANA'. NOCASE folds only A to Z,
            // so 'É' and 'é' still compare as different.
            TableStructure TableStructureUser = new TableStructure(TablesEnum.Users);
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperatorID", FullType = "INTEGER" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "Email", FullType = "TEXT COLLATE NOCASE" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "Login", FullType = "TEXT COLLATE NOCASE" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "Password", FullType = "TEXT COLLATE NOCASE" });
            // IsAdmin is BIT NOT NULL DEFAULT 0, so a user inserted without it gets 0. NUMERIC
            // affinity stores 0 and 1 as integers, but no constraint rejects other values such as
            // 2.
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsAdmin", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "Number", FullType = "INTEGER" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "ShortPassword", FullType = "TEXT COLLATE NOCASE" });
            TableStructureUser.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureUser);

            #endregion

            #region Client

            // Clients uses the same arrangement as Users: a TEXT ID plus a separate INTEGER
            // ClientID. Name, Email, CPF and CNPJ use COLLATE NOCASE, so searches on them ignore
            // ASCII case. NOCASE changes nothing but letter case, so document numbers that differ
            // only in punctuation still differ.
            TableStructure TableStructureClient = new TableStructure(TablesEnum.Clients);
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientID", FullType = "INTEGER" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "Email", FullType = "TEXT COLLATE NOCASE" });
            // PersonType is the only column besides ID that is NOT NULL without a default, so
            // every client insert must state it.
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "PersonType", FullType = "INTEGER NOT NULL" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "CPF", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "CNPJ", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "Address", FullType = "TEXT" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "Phone", FullType = "TEXT" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "Mobile", FullType = "TEXT" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "IE", FullType = "TEXT" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "IM", FullType = "TEXT" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "IssDiscount", FullType = "INTEGER" });
            // IsIssRetained and IsConsumer default to 0 and reject NULL. IssDiscount above is a
            // nullable INTEGER, so an unset discount reads as NULL.
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsIssRetained", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsConsumer", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "IcmsContributorTypeID", FullType = "INTEGER" });
            TableStructureClient.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureClient);

            #endregion

            #region ClientAddress

            // ClientAddresses makes almost every text column NOCASE, so address searches ignore
            // ASCII case. ClientAddressID is INTEGER NOT NULL DEFAULT 0, so rows inserted without
            // it all share the value 0; only ID is unique.
            TableStructure TableStructureClientAddress = new TableStructure(TablesEnum.ClientAddresses);
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientAddressID", FullType = "INTEGER NOT NULL DEFAULT 0" });
            // ClientID is TEXT COLLATE NOCASE here, so matching addresses by this column ignores
            // ASCII letter case in the stored value.
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientID", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Address", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Number", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Complement", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "Quarter", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "ZipCode", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityName", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "StateName", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CountryName", FullType = "TEXT COLLATE NOCASE" });
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "CityIbgeCode", FullType = "TEXT COLLATE NOCASE NOT NULL DEFAULT 0" });
            // In this structure SyncDate is TEXT rather than DATETIME, so number-like input is
            // kept as text instead of being converted to a number.
            TableStructureClientAddress.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "TEXT COLLATE NOCASE" });

            listTableStructure.Add(TableStructureClientAddress);

            #endregion

            #region ItemCategory

            // ItemCategories, Sellers and ItemCategoryNotes share a small shape: a TEXT ID, a
            // required Name and a SyncDate. Name here is NOT NULL with NOCASE, so 'Drinks' and
            // 'DRINKS' compare equal. Name has no UNIQUE, so both spellings can still be stored.
            TableStructure TableStructureItemCategory = new TableStructure(TablesEnum.ItemCategories);
            TableStructureItemCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureItemCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureItemCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureItemCategory);

            #endregion

            #region ItemBrand

            // Sellers has the same three columns as ItemCategories. Only the TablesEnum value
            // passed here tells the two structures apart.
            TableStructure TableStructureItemBrand = new TableStructure(TablesEnum.Sellers);
            TableStructureItemBrand.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureItemBrand.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureItemBrand.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureItemBrand);

            #endregion

            #region ItemGrid

            // ItemCategoryNotes carries ItemCategoryID as TEXT NOT NULL, the same type as the
            // ItemCategories ID, so a note cannot be stored without a category value. That value
            // is not checked against ItemCategories.
            TableStructure TableStructureItemSize = new TableStructure(TablesEnum.ItemCategoryNotes);
            TableStructureItemSize.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureItemSize.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemCategoryID", FullType = "TEXT NOT NULL" });
            TableStructureItemSize.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });
            TableStructureItemSize.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureItemSize);

            #endregion

            #region Item

            // In Items, CostValue, SaleValue, ItemTax and GlobalTax are FLOAT NOT NULL with no
            // default, so every insert must give all four. Several later structures carry an
            // ItemID column. Flags such as UseBalance, IsGrid and MovesStock default to 0, while
            // IsActive defaults to 1, so a new item gets IsActive 1 unless the insert says
            // otherwise.
            TableStructure TableStructureItem = new TableStructure(TablesEnum.Items);
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CostValue", FullType = "FLOAT NOT NULL" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SaleValue", FullType = "FLOAT NOT NULL" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseBalance", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "BalanceCode", FullType = "TEXT COLLATE NOCASE" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsGrid", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemTax", FullType = "FLOAT NOT NULL" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "GlobalTax", FullType = "FLOAT NOT NULL" });
            // Barcode is TEXT NOT NULL UNIQUE: SQLite builds an index for the UNIQUE constraint
            // and rejects a second item with the same barcode. The column uses the default BINARY
            // collation, so 'abc' and 'ABC' count as different barcodes.
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Barcode", FullType = "TEXT NOT NULL UNIQUE" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "MeasureUnit", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxSituation", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Source", FullType = "TEXT" });
            // Both quantities are nullable FLOAT, so stock can be fractional, for example 2.5. An
            // item with no stock figures holds NULL.
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "OriginalQuantity", FullType = "FLOAT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ActualQuantity", FullType = "FLOAT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CstID", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeID", FullType = "INTEGER" });
            // TaxNcmCodeID is the INTEGER link, while the code, number and total-tax fields are
            // TEXT, so a code written as text keeps its leading zeros.
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCode", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeNumber", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeException", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeTotalTax", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "MovesStock", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CestID", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CestCode", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClearName", FullType = "TEXT" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemTypeID", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsActive", FullType = "BIT NOT NULL DEFAULT 1" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCombo", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCombined", FullType = "BIT NOT NULL DEFAULT 0" });
            // CombinedQuantityMin and CombinedQuantityMax are nullable and not tied to each other
            // by any constraint, so a row with Min 3 and Max 2 is stored as given.
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CombinedQuantityMin", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CombinedQuantityMax", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CombinedTypeCalculation", FullType = "INTEGER" });
            // CategoryID and SubcategoryID are INTEGER, the same type as the AUTOINCREMENT keys of
            // Categories and SubCategories near the end of the list.
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CategoryID", FullType = "INTEGER" });
            TableStructureItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SubcategoryID", FullType = "INTEGER" });

            listTableStructure.Add(TableStructureItem);

            #endregion

            #region Tag

            // Tags holds only an ID and a required Name. Unlike most structures above, it has no
            // SyncDate.
            TableStructure TableStrucutureTag = new TableStructure(TablesEnum.Tags);
            TableStrucutureTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStrucutureTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });

            listTableStructure.Add(TableStrucutureTag);

            #endregion

            #region ItemTag

            // ItemTags links Items and Tags through TEXT TagID and ItemID, both NOT NULL. Only ID
            // is unique, so nothing in the schema stops the same tag from being linked to the same
            // item twice.
            TableStructure TableStrucutureItemTag = new TableStructure(TablesEnum.ItemTags);
            TableStrucutureItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStrucutureItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "TagID", FullType = "TEXT NOT NULL" });
            TableStrucutureItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });

            listTableStructure.Add(TableStrucutureItemTag);

            #endregion

            #region ItemTagColor

            // ComboItems attaches a named entry to an item through ItemID, with ItemAmount as a
            // nullable INTEGER. A value such as 1.5 is kept as a real number, since INTEGER
            // affinity converts only values with no fractional part.
            TableStructure TableStrucutureItemTagColor = new TableStructure(TablesEnum.ComboItems);
            TableStrucutureItemTagColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStrucutureItemTagColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStrucutureItemTagColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStrucutureItemTagColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemAmount", FullType = "INTEGER" });

            listTableStructure.Add(TableStrucutureItemTagColor);

            #endregion

            #region ItemCombo

            // ComboItemTags links a ComboItems row to a tag through ComboItemID and TagID, both
            // required TEXT. IsExtra defaults to 0, so a link inserted without it gets 0.
            TableStructure TableStructureItemCombo = new TableStructure(TablesEnum.ComboItemTags);
            TableStructureItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "ComboItemID", FullType = "TEXT NOT NULL" });
            TableStructureItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "TagID", FullType = "TEXT NOT NULL" });
            TableStructureItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsExtra", FullType = "BIT NOT NULL DEFAULT 0" });

            listTableStructure.Add(TableStructureItemCombo);

            #endregion

            #region AdditionalItemTag

            // AdditionalItemTags and CombinedItemTags share one shape: an INTEGER key, required
            // TEXT TagID and ItemID, and an optional Name. Their keys are INTEGER PRIMARY KEY, so
            // they alias the rowid, and SQLite assigns a value when an insert omits the key.
            TableStructure TableStrucutureAdditionalItemTag = new TableStructure(TablesEnum.AdditionalItemTags);
            TableStrucutureAdditionalItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "AdditionalItemTagID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureAdditionalItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "TagID", FullType = "TEXT NOT NULL" });
            TableStrucutureAdditionalItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStrucutureAdditionalItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });

            listTableStructure.Add(TableStrucutureAdditionalItemTag);

            #endregion

            #region CombinedItemTag

            // CombinedItemTags differs from AdditionalItemTags only in its TablesEnum value and
            // the name of its key column. Code reading either one must use CombinedItemTagID or
            // AdditionalItemTagID accordingly.
            TableStructure TableStrucutureCombinedItemTag = new TableStructure(TablesEnum.CombinedItemTags);
            TableStrucutureCombinedItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "CombinedItemTagID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStrucutureCombinedItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "TagID", FullType = "TEXT NOT NULL" });
            TableStrucutureCombinedItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStrucutureCombinedItemTag.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });

            listTableStructure.Add(TableStrucutureCombinedItemTag);

            #endregion

            #region ButtonGroup

            // ButtonGroups holds named groups with an OrderNumber. INT gets the same INTEGER
            // affinity as INTEGER; the spelling only matters in a primary key, where just the
            // exact word INTEGER makes a rowid alias. OrderNumber is nullable and not unique, so
            // two groups may share a position, and ORDER BY on it alone leaves ties in no fixed
            // order.
            TableStructure TableStructureButtonGroup = new TableStructure(TablesEnum.ButtonGroups);
            TableStructureButtonGroup.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButtonGroup.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStructureButtonGroup.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureButtonGroup.ColumnDefitions.Add(new TableColumnDefinition { Name = "OrderNumber", FullType = "INT" });

            listTableStructure.Add(TableStructureButtonGroup);

            #endregion

            #region Button

            // ButtonGroupPrinters, ButtonItemComboPrinters and ButtonComboItemPrinters share one
            // shape: a TEXT key, an INT link column and an INT PrinterNumber. Several rows with
            // the same link value give that record several printer numbers.
            TableStructure TableStructureButton = new TableStructure(TablesEnum.ButtonGroupPrinters);
            TableStructureButton.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButton.ColumnDefitions.Add(new TableColumnDefinition { Name = "ButtonGroupID", FullType = "INT" });
            TableStructureButton.ColumnDefitions.Add(new TableColumnDefinition { Name = "PrinterNumber", FullType = "INT" });
            TableStructureButton.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureButton);

            #endregion

            #region ButtonItemCombo

            // Same layout as ButtonGroupPrinters, with ButtonItemComboID as the link column.
            TableStructure TableStructureButtonItemCombo = new TableStructure(TablesEnum.ButtonItemComboPrinters);
            TableStructureButtonItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButtonItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "ButtonItemComboID", FullType = "INT" });
            TableStructureButtonItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "PrinterNumber", FullType = "INT" });
            TableStructureButtonItemCombo.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureButtonItemCombo);

            #endregion

            #region ButtonComboItem

            // Same layout again, linked through ButtonComboItemID. The three printer structures
            // differ only in this column name and their TablesEnum value.
            TableStructure TableStructureButtonComboItem = new TableStructure(TablesEnum.ButtonComboItemPrinters);
            TableStructureButtonComboItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButtonComboItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ButtonComboItemID", FullType = "INT" });
            TableStructureButtonComboItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "PrinterNumber", FullType = "INT" });
            TableStructureButtonComboItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureButtonComboItem);

            #endregion

            #region ButtonGroupItem

            // Buttons places a named button in a group through ButtonGroupID, declared TEXT NOT
            // NULL here. Buttons are ordered by a nullable OrderNumber, as in ButtonGroups, with
            // the same tie rule.
            TableStructure TableStructureButtonGroupItem = new TableStructure(TablesEnum.Buttons);
            TableStructureButtonGroupItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButtonGroupItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ButtonGroupID", FullType = "TEXT NOT NULL" });
            TableStructureButtonGroupItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });
            TableStructureButtonGroupItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureButtonGroupItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "OrderNumber", FullType = "INT" });

            listTableStructure.Add(TableStructureButtonGroupItem);

            #endregion

            #region ButtonItem

            // ButtonItems attaches an item to a button with an Amount. ButtonID, ItemID and Amount
            // are all required, and Amount is FLOAT, so a fractional quantity such as 0.5 is
            // stored as given.
            TableStructure TableStructureButtonItem = new TableStructure(TablesEnum.ButtonItems);
            TableStructureButtonItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButtonItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ButtonID", FullType = "TEXT NOT NULL" });
            TableStructureButtonItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStructureButtonItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Amount", FullType = "FLOAT NOT NULL" });
            TableStructureButtonItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureButtonItem);

            #endregion

            #region ButtonItemColor

            // Grids holds per-item variants keyed by ItemID. Color, ColorCode and Size compare
            // without regard to ASCII case, so sizes 'M' and 'm' match. None of them is unique, so
            // the same variant can be stored twice.
            TableStructure TableStructureButtonItemColor = new TableStructure(TablesEnum.Grids);
            TableStructureButtonItemColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureButtonItemColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStructureButtonItemColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "Color", FullType = "TEXT COLLATE NOCASE" });
            TableStructureButtonItemColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "ColorCode", FullType = "TEXT COLLATE NOCASE" });
            TableStructureButtonItemColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "Size", FullType = "TEXT COLLATE NOCASE" });
            TableStructureButtonItemColor.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureButtonItemColor);

            #endregion

            #region BartabQuick

            // BarTabs holds numbered tabs. Number is INTEGER NOT NULL but not UNIQUE, so two rows
            // can share a number. ConsumptionID is a nullable INTEGER, the same type as the
            // Consumptions key, and can be NULL.
            TableStructure TableStructureBartabQuick = new TableStructure(TablesEnum.BarTabs);
            TableStructureBartabQuick.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureBartabQuick.ColumnDefitions.Add(new TableColumnDefinition { Name = "Number", FullType = "INTEGER NOT NULL" });
            TableStructureBartabQuick.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConsumptionID", FullType = "INTEGER" });
            // IsBartab has DEFAULT 0 but no NOT NULL. Omitting it gives 0, but an explicit NULL is
            // stored as NULL, so readers can meet three states: 0, 1 and NULL.
            TableStructureBartabQuick.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsBartab", FullType = "BIT DEFAULT 0" });
            // ParentIdBartab is TEXT, the same type as the BarTabs ID, so one row can hold the ID
            // of another.
            TableStructureBartabQuick.ColumnDefitions.Add(new TableColumnDefinition { Name = "ParentIdBartab", FullType = "TEXT" });
            TableStructureBartabQuick.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureBartabQuick);

            #endregion

            #region BartabQuickPrint

            // BarTabPrinters maps a tab, by its TEXT BarTabID, to a printer number. Several rows
            // for one tab give it several printers.
            TableStructure TableStructureBartabQuickPrint = new TableStructure(TablesEnum.BarTabPrinters);
            TableStructureBartabQuickPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureBartabQuickPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "BarTabID", FullType = "TEXT" });
            TableStructureBartabQuickPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "PrinterNumber", FullType = "INT" });
            TableStructureBartabQuickPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureBartabQuickPrint);

            #endregion

            #region Register

            // Consumptions is keyed by INTEGER PRIMARY KEY AUTOINCREMENT. SQLite records the
            // highest key ever used in its sqlite_sequence table and never hands it out again:
            // with keys 1, 2 and 3, deleting 3 and inserting gives 4, where a plain INTEGER
            // PRIMARY KEY could give 3 again. Besides the key, StartDate and StartUserID are the
            // only columns that must be supplied.
            TableStructure TableStructureRegister = new TableStructure(TablesEnum.Consumptions);
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "StartDate", FullType = "DATETIME NOT NULL" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "EndDate", FullType = "DATETIME" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "StartUserID", FullType = "TEXT NOT NULL" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "EndUserID", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCanceled", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperationID", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "CER", FullType = "INTEGER" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "COO", FullType = "INTEGER" });
            // ClientQuantity defaults to 1, so a consumption created without a count records 1. A
            // value of 0 is stored only if written explicitly.
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientQuantity", FullType = "INTEGER NOT NULL DEFAULT 1" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientName", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientCpf", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientCnpj", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientEmail", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "BillRequestDate", FullType = "DATETIME" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "BillPrintDate", FullType = "DATETIME" });
            // ConsumptionLimit and, below, CourtesyLimit default to 0 but are nullable. An
            // explicit NULL stays NULL, so readers must handle both NULL and 0.
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConsumptionLimit", FullType = "FLOAT DEFAULT 0" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCourtesy", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "CourtesyUserID", FullType = "TEXT" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "CourtesyLimit", FullType = "FLOAT DEFAULT 0" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "StartUserName", FullType = "TEXT" });
            // DeliveryTypeID has the same INTEGER type as the DeliveryType key. The NULL clause
            // only spells out that the column accepts NULL.
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryTypeID", FullType = "INTEGER NULL" });
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientAlias", FullType = "TEXT" });
            // Block is BIT NOT NULL DEFAULT 0, so it reads 0 unless an insert or update sets it.
            TableStructureRegister.ColumnDefitions.Add(new TableColumnDefinition { Name = "Block", FullType = "BIT NOT NULL DEFAULT 0" });

            listTableStructure.Add(TableStructureRegister);

            #endregion

            #region Consumption

            // ConsumptionItems rows are tied to a consumption by ConsumptionID, an INTEGER NOT
            // NULL like the Consumptions key. The table has its own AUTOINCREMENT key, so line ids
            // are never reused. ItemName, ItemAmount, ItemUnitValue and ItemTotalValue are stored
            // on the line itself and are required.
            TableStructure TableStructureConsumption = new TableStructure(TablesEnum.ConsumptionItems);
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConsumptionID", FullType = "INTEGER NOT NULL" });
            // ParentConsumptionItemID is a nullable INTEGER of the same type as this table's own
            // key, so a line can hold the ID of another line. Lines without one hold NULL.
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ParentConsumptionItemID", FullType = "INTEGER" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "Date", FullType = "DATETIME NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "UserID", FullType = "TEXT NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "AttendantUserID", FullType = "TEXT" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemName", FullType = "TEXT NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemBarcode", FullType = "TEXT" });
            // The schema does not tie ItemTotalValue to ItemAmount times ItemUnitValue. Any value
            // is accepted, so for amount 2 and unit value 3.5 the total 7.0 appears only if the
            // writer stores it.
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemAmount", FullType = "FLOAT NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemUnitValue", FullType = "FLOAT NOT NULL" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemTotalValue", FullType = "FLOAT NOT NULL" });
            // MovedToConsumptionID and MovedUserID are nullable with no default, so both are NULL
            // until something writes them.
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "MovedToConsumptionID", FullType = "INTEGER" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "MovedUserID", FullType = "TEXT" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCanceled", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "CanceledUserID", FullType = "TEXT" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemNotes", FullType = "TEXT" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemObservation", FullType = "TEXT" });
            // PrinterNumbers is one TEXT value per line, not rows in a separate printer table like
            // BarTabPrinters.
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "PrinterNumbers", FullType = "TEXT" });
            // ExcludeBilling and IsAdditionalItem are BIT with no NOT NULL or DEFAULT, so an
            // insert that omits them stores NULL, not 0.
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ExcludeBilling", FullType = "BIT" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsAdditionalItem", FullType = "BIT" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureConsumption.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemInformation", FullType = "TEXT" });

            listTableStructure.Add(TableStructureConsumption);

            #endregion

            #region BartabQuickConsumptionPrint

            // ConsumptionPrinters has the same four columns as BarTabPrinters, including BarTabID.
            // Only its TablesEnum value tells the two apart.
            TableStructure TableStructureBartabQuickConsumptionPrint = new TableStructure(TablesEnum.ConsumptionPrinters);
            TableStructureBartabQuickConsumptionPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureBartabQuickConsumptionPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "BarTabID", FullType = "TEXT" });
            TableStructureBartabQuickConsumptionPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "PrinterNumber", FullType = "INT" });
            TableStructureBartabQuickConsumptionPrint.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureBartabQuickConsumptionPrint);

            #endregion

            #region PaymentType

            // OperationTypes holds named operation kinds with six BIT flags: IsAdmin, AllowCredit,
            // AllowDebit, AllowClient, AllowItem and UseConfirmValue. All six default to 0 and
            // reject NULL, so a row inserted with only ID and Name gets 0 in each.
            TableStructure TableStructurePaymentType = new TableStructure(TablesEnum.OperationTypes);
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsAdmin", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "AllowCredit", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "AllowDebit", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "AllowClient", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "AllowItem", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "UseConfirmValue", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentType.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructurePaymentType);

            #endregion

            #region PaymentMethod

            // PaymentTypes marks each row with IsCash, IsTEF and IsOnline, all defaulting to 0 and
            // rejecting NULL. ECFCode is optional TEXT.
            TableStructure TableStructurePaymentMethod = new TableStructure(TablesEnum.PaymentTypes);
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCash", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsTEF", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsOnline", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "ECFCode", FullType = "TEXT" });
            TableStructurePaymentMethod.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructurePaymentMethod);

            #endregion

            #region Payment

            // PaymentConditions rows carry a required PaymentTypeID. NuInstallments,
            // DaysFirstInterval and DaysInterval are INTEGER NOT NULL with no default, so all
            // three must be given, for example 3, 30 and 30. IsImmediate defaults to 0.
            TableStructure TableStructurePayment = new TableStructure(TablesEnum.PaymentConditions);
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "PaymentTypeID", FullType = "TEXT NOT NULL" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "NuInstallments", FullType = "INTEGER NOT NULL" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsImmediate", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "DaysFirstInterval", FullType = "INTEGER NOT NULL" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "DaysInterval", FullType = "INTEGER NOT NULL" });
            TableStructurePayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructurePayment);

            #endregion

            #region RegisterPayment

            // Transactions rows each carry a required TEXT OperationID, the same type as the
            // Operations ID. Value is a required FLOAT while ConfirmValue is nullable, so a row
            // without a confirmed amount holds NULL there. IsDebit, IsCanceled, IsOnline and IsTEF
            // default to 0, and TEFData is free TEXT.
            TableStructure TableStructureRegisterPayment = new TableStructure(TablesEnum.Transactions);
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperationID", FullType = "TEXT NOT NULL" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "PaymentTypeID", FullType = "INTEGER NOT NULL" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "PaymentConditionID", FullType = "INTEGER" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "Value", FullType = "FLOAT NOT NULL" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConfirmValue", FullType = "FLOAT" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsDebit", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCanceled", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsOnline", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsTEF", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "TEFData", FullType = "TEXT" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "COO", FullType = "INTEGER" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "GNF", FullType = "INTEGER" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "PaymentTotalName", FullType = "TEXT" });
            TableStructureRegisterPayment.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureRegisterPayment);

            #endregion

            #region OperationPDV

            // Movements rows require an INT PdvID and a StartDate. EndDate is nullable, so a row
            // can exist with only its start recorded.
            TableStructure TableStructureOperationPDV = new TableStructure(TablesEnum.Movements);
            TableStructureOperationPDV.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureOperationPDV.ColumnDefitions.Add(new TableColumnDefinition { Name = "PdvID", FullType = "INT NOT NULL" });
            TableStructureOperationPDV.ColumnDefitions.Add(new TableColumnDefinition { Name = "StartDate", FullType = "DATETIME NOT NULL" });
            TableStructureOperationPDV.ColumnDefitions.Add(new TableColumnDefinition { Name = "EndDate", FullType = "DATETIME" });
            TableStructureOperationPDV.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureOperationPDV);

            #endregion

            #region Operation

            // Operations rows carry MovementID as TEXT NOT NULL, the same type as the Movements
            // ID. UserID, OperationTypeID, ApprovalUserID, SubtotalValue, DiscountValue,
            // TotalValue and Date must all be supplied. Nothing in the schema relates TotalValue
            // to SubtotalValue minus DiscountValue, so a subtotal of 100 with a discount of 10
            // yields a total of 90 only if 90 is written.
            TableStructure TableStructureSale = new TableStructure(TablesEnum.Operations);
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "MovementID", FullType = "TEXT NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "UserID", FullType = "TEXT NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperatorID", FullType = "INTEGER" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientID", FullType = "TEXT" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperationTypeID", FullType = "TEXT NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "SubtotalValue", FullType = "FLOAT NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DiscountValue", FullType = "FLOAT NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "TotalValue", FullType = "FLOAT NOT NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "ApprovalUserID", FullType = "TEXT NOT NULL" });
            // IsPercentDiscount defaults to 0 and cannot be NULL. DiscountPercent also defaults to
            // 0 but stays nullable, so an explicit NULL percent is accepted.
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsPercentDiscount", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DiscountPercent", FullType = "FLOAT DEFAULT 0" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "Date", FullType = "DATETIME NOT NULL" });
            // Status is INTEGER NOT NULL DEFAULT 0, so an operation inserted without a status
            // reads 0.
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "Status", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "ECFDate", FullType = "DATETIME" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "CCF", FullType = "INTEGER" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "COO", FullType = "INTEGER" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "EcfPrinterID", FullType = "TEXT" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "SellerID", FullType = "INTEGER" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "CouponID", FullType = "INTEGER" });
            // InvoiceJson, InvoiceHtml and CancelXml keep whole documents as TEXT. SQLite checks
            // neither their format nor their length, up to its configured maximum string size.
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "InvoiceJson", FullType = "TEXT" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "InvoiceHtml", FullType = "TEXT" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "CancelXml", FullType = "TEXT" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientIdCode", FullType = "TEXT" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "HasCourtesy", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "ClientAddressID", FullType = "TEXT NOT NULL DEFAULT 0" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryStartDate", FullType = "DATETIME" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryEndDate", FullType = "DATETIME" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryPersonName", FullType = "TEXT" });
            // IsDelivery and IsTakeOut both default to 0, and no constraint stops both from being
            // 1 on the same row.
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsDelivery", FullType = "BIT NOT NULL DEFAULT 0" });
            // DeliverymanID and DeliveryTypeID share their names and INTEGER type with columns in
            // Deliveryman and DeliveryType. The NULL clause only repeats that they accept NULL.
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliverymanID", FullType = "INTEGER NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryTypeID", FullType = "INTEGER NULL" });
            TableStructureSale.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsTakeOut", FullType = "BIT NOT NULL DEFAULT 0" });

            listTableStructure.Add(TableStructureSale);

            #endregion

            #region OperationItem

            // OperationItems rows are tied to an operation by a required TEXT OperationID and
            // store item data on the line, such as Name, Barcode, MeasureUnit and tax codes. The
            // FLOAT columns from CostValue to GlobalTax are all NOT NULL with no default, as is
            // OrderDate, so an insert must give each one. IsCanceled, MovesStock and IsCourtesy
            // default to 0.
            TableStructure TableStructureOperataionItem = new TableStructure(TablesEnum.OperationItems);
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "TEXT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "GridID", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CostValue", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SaleValue", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CurrentValue", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsPercentDiscount", FullType = "BIT NOT NULL DEFAULT 0" });
            // DiscountPercent and DiscountValue are both required, so a line with no discount must
            // store 0 in each. The schema computes neither value from the other.
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "DiscountPercent", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "DiscountValue", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Amount", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "UnitValue", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TotalValue", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemTax", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "GlobalTax", FullType = "FLOAT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "OperationID", FullType = "TEXT NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCanceled", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CancelDate", FullType = "DATETIME" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CancelUserID", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "DiscountUserID", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Barcode", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "MeasureUnit", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "Source", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TotalTaxCode", FullType = "TEXT" });
            // ValueDecimalPlaces and AmountDecimalPlaces are nullable INTEGER values stored beside
            // the FLOAT columns. Storing them does not round any FLOAT value.
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "ValueDecimalPlaces", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "AmountDecimalPlaces", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "OrderDate", FullType = "DATETIME NOT NULL" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CstID", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeID", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCode", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeNumber", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeException", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxNcmCodeTotalTax", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "MovesStock", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsCourtesy", FullType = "BIT NOT NULL DEFAULT 0" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CestID", FullType = "INTEGER" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "CestCode", FullType = "TEXT" });
            TableStructureOperataionItem.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureOperataionItem);

            #endregion

            #region CEST

            // TaxesNCM keeps Code as INTEGER NOT NULL, so a code written as the text '00123' is
            // stored as 123 and loses its leading zeros, unlike CESTCodes below, where Code is
            // TEXT. Description, TaxValue and Exception are required as well.
            TableStructure TableStructureCest = new TableStructure(TablesEnum.TaxesNCM);
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "Code", FullType = "INTEGER NOT NULL" });
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "Description", FullType = "TEXT NOT NULL" });
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT" });
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "TaxValue", FullType = "FLOAT NOT NULL" });
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });
            TableStructureCest.ColumnDefitions.Add(new TableColumnDefinition { Name = "Exception", FullType = "INTEGER NOT NULL" });

            listTableStructure.Add(TableStructureCest);

            #endregion

            #region NCM

            // TaxesIBPT declares no PRIMARY KEY, so rows are identified only by SQLite's hidden
            // rowid, and nothing rejects two rows with the same NCM and Exception. NCM and
            // Exception are required INTEGER values. The Federal, Imported, State and Municipal
            // rates are nullable FLOAT, so a missing rate reads as NULL rather than 0.
            TableStructure TableStructureNcm = new TableStructure(TablesEnum.TaxesIBPT);
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "NCM", FullType = "INTEGER NOT NULL" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Exception", FullType = "INTEGER NOT NULL" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Description", FullType = "TEXT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Federal", FullType = "FLOAT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Imported", FullType = "FLOAT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "State", FullType = "FLOAT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Municipal", FullType = "FLOAT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Key", FullType = "TEXT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Version", FullType = "TEXT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "Source", FullType = "TEXT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "estado", FullType = "TEXT" });
            TableStructureNcm.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureNcm);

            #endregion

            #region TaxCfop

            // CESTCodes keeps Code as TEXT NOT NULL, so a value such as '00123' is stored as
            // written, leading zeros included. Description is also required.
            TableStructure TableStructureTaxCfop = new TableStructure(TablesEnum.CESTCodes);
            TableStructureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "Code", FullType = "TEXT NOT NULL" });
            TableStructureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "Description", FullType = "TEXT NOT NULL" });
            TableStructureTaxCfop.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureTaxCfop);

            #endregion

            #region ClientDeliveryman

            // Deliveryman rows have a TEXT ID, a nullable INTEGER DeliverymanID and a required
            // TEXT OfflineID, so a row can be stored before any DeliverymanID is known. IsActive
            // is INTEGER NOT NULL with no default, so every insert must give it.
            TableStructure TableStructureClientDeliveryman = new TableStructure(TablesEnum.Deliveryman);
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliverymanID", FullType = "INTEGER NULL" });
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "OfflineID", FullType = "TEXT NOT NULL" });
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsActive", FullType = "INTEGER NOT NULL" });
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryTypeID", FullType = "INTEGER" });
            TableStructureClientDeliveryman.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureClientDeliveryman);

            #endregion

            #region ClientDeliveryType

            // DeliveryType is keyed by an INTEGER PRIMARY KEY, the same type as the DeliveryTypeID
            // columns in Consumptions, Operations and Deliveryman. IsActive and IsPredefined are
            // INTEGER NOT NULL with no default, so both must be supplied.
            TableStructure TableStructureClientDeliveryType = new TableStructure(TablesEnum.DeliveryType);
            TableStructureClientDeliveryType.ColumnDefitions.Add(new TableColumnDefinition { Name = "DeliveryTypeID", FullType = "INTEGER PRIMARY KEY NOT NULL" });
            TableStructureClientDeliveryType.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL" });
            TableStructureClientDeliveryType.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsActive", FullType = "INTEGER NOT NULL" });
            TableStructureClientDeliveryType.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsPredefined", FullType = "INTEGER NOT NULL" });
            TableStructureClientDeliveryType.ColumnDefitions.Add(new TableColumnDefinition { Name = "SyncDate", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureClientDeliveryType);

            #endregion

            #region ClientDelivery

            TableStructure TableStructureClientDelivery = new TableStructure(TablesEnum.DeliveryConsumptions);
            TableStructureClientDelivery.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });

            #endregion

            #region CombineReason

            // BarTabChangeReasonList holds named reasons grouped by TypeID. TypeID and Name are
            // required and NOCASE, so a filter on TypeID ignores ASCII case. IsActive defaults to
            // 1 and IsOpenText to 0, so a row inserted with only ID, TypeID and Name gets 1 and 0.
            TableStructure TableStructureCombineReason = new TableStructure(TablesEnum.BarTabChangeReasonList);
            TableStructureCombineReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "TEXT PRIMARY KEY NOT NULL" });
            TableStructureCombineReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "TypeID", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureCombineReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureCombineReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsActive", FullType = "BIT NOT NULL DEFAULT 1" });
            TableStructureCombineReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsOpenText", FullType = "BIT NOT NULL DEFAULT 0" });

            listTableStructure.Add(TableStructureCombineReason);

            #endregion

            #region OperationItemReason

            // ConsumptionItemEvents has an AUTOINCREMENT key, so its ids keep rising and are never
            // reused after deletion. ConsumptionItemID, ReasonID, Name and UserID are required,
            // while Date is nullable.
            TableStructure TableStructureOperationItemReason = new TableStructure(TablesEnum.ConsumptionItemEvents);
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConsumptionItemID", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ReasonID", FullType = "INTEGER NOT NULL" });
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            // BarTabNumberFrom and BarTabNumberTo default to 0, so an insert that omits them
            // stores 0 in both rather than NULL. Test for 0, not NULL, to find rows written
            // without tab numbers.
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "BarTabNumberFrom", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "BarTabNumberTo", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "UserID", FullType = "TEXT NOT NULL" });
            TableStructureOperationItemReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "Date", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureOperationItemReason);

            #endregion

            #region ConsumptionReason

            // ConsumptionEvents has the same event shape at the consumption level. ConsumptionID
            // is INTEGER NOT NULL, the same type as the Consumptions key, and only
            // BarTabNumberFrom is kept, defaulting to 0.
            TableStructure TableStructureConsumptionReason = new TableStructure(TablesEnum.ConsumptionEvents);
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ReasonTypeID", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "ConsumptionID", FullType = "INTEGER NOT NULL" });
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT COLLATE NOCASE NOT NULL" });
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "BarTabNumberFrom", FullType = "INTEGER NOT NULL DEFAULT 0" });
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "UserID", FullType = "TEXT NOT NULL" });
            TableStructureConsumptionReason.ColumnDefitions.Add(new TableColumnDefinition { Name = "Date", FullType = "DATETIME" });

            listTableStructure.Add(TableStructureConsumptionReason);

            #endregion

            #region Promotion

            // Promotions has an AUTOINCREMENT key and requires ItemID, ItemAmount, Benefit,
            // IsSameItem and PromotionType; TargetItemID is its only nullable column. IsSameItem
            // is BIT NOT NULL with no default, so unlike the defaulted flags elsewhere it must be
            // given explicitly.
            TableStructure TableStructurePromotion = new TableStructure(TablesEnum.Promotions);
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "PromotionID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemID", FullType = "INTEGER NOT NULL" });
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "ItemAmount", FullType = "INTEGER NOT NULL" });
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "TargetItemID", FullType = "INTEGER NULL" });
            // Benefit is FLOAT, so an integer such as 10 reads back as 10.0.
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "Benefit", FullType = "FLOAT NOT NULL" });
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "IsSameItem", FullType = "BIT NOT NULL" });
            TableStructurePromotion.ColumnDefitions.Add(new TableColumnDefinition { Name = "PromotionType", FullType = "INTEGER NOT NULL" });

            listTableStructure.Add(TableStructurePromotion);

            #endregion

            #region Category

            // Categories has an AUTOINCREMENT key, a NOCASE Name, and BIT Selected and Visible
            // flags that are NOT NULL with no default, so both flags must be given on every
            // insert. The column named Order shares its name with the SQL keyword ORDER, so any
            // statement naming it has to quote it, for example as "Order".
            TableStructure TableStructureCategory = new TableStructure(TablesEnum.Categories);
            TableStructureCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "CategoryID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            // Here NOT NULL comes before COLLATE NOCASE. SQLite accepts column constraints in
            // either order, so this means the same as TEXT COLLATE NOCASE NOT NULL elsewhere.
            TableStructureCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL COLLATE NOCASE" });
            TableStructureCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Order", FullType = "INTEGER" });
            TableStructureCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Selected", FullType = "BIT NOT NULL" });
            TableStructureCategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Visible", FullType = "BIT NOT NULL" });

            listTableStructure.Add(TableStructureCategory);

            #endregion

            #region Subcategory

            // SubCategories links to Categories by CategoryID, an INTEGER NOT NULL like the
            // Categories key, and also stores CategoryName, so a row carries its category's name
            // without a join. Nothing in this schema keeps that copy in step with the Name column
            // of Categories.
            TableStructure TableStructureSubcategory = new TableStructure(TablesEnum.SubCategories);
            TableStructureSubcategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "SubcategoryID", FullType = "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL" });
            TableStructureSubcategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "CategoryID", FullType = "INTEGER NOT NULL" });
            TableStructureSubcategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "CategoryName", FullType = "TEXT NOT NULL COLLATE NOCASE" });
            TableStructureSubcategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Name", FullType = "TEXT NOT NULL COLLATE NOCASE" });
            TableStructureSubcategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Selected", FullType = "BIT NOT NULL" });
            TableStructureSubcategory.ColumnDefitions.Add(new TableColumnDefinition { Name = "Visible", FullType = "BIT NOT NULL" });

            listTableStructure.Add(TableStructureSubcategory);

            #endregion

            // Hands back the list built in this call. No other reference to it is kept, so the
            // caller owns it.
            return listTableStructure;
        }
    }
}
