/*
 * Describes a client-side IndexedDB database as a plain object: its name, a schema version and a
 * list of object stores, each with the property used as its primary key path and any secondary
 * indexes. The method builds the whole description from scratch on each call and returns it, so
 * callers get a fresh instance they can change without affecting later calls. Most stores key on
 * ID, while some key on a table-specific property such as TransactionNatureID or NCM, and only
 * Items, Operations, Clients and CurrentData declare indexes.
 */
using System.Collections.Generic;
using RalsaZo.Models.Sync;
namespace RalsaZo.Business
{
    public partial class PdvTableStructureBusiness
    {
        /// <summary>
        /// Reads no fields or inputs: the result depends only on the literals below.
        /// </summary>
        public IndexedDB GetIndexedDBStructure()
        {
            var tables = new IndexedDB();
            tables.Name = "MUPPDVDB";
            // In the IndexedDB standard, stores and indexes are created only during a version
            // upgrade, which a client runs when it opens the database with a version above the one
            // it already holds. A schema change here therefore reaches existing clients only if
            // this number is raised too, e.g. from 15 to 16.
            tables.Version = 15;
            tables.ObjectStores = new List<ObjectStore>();
            tables.ObjectStores.Add(new ObjectStore { Name = "Companies", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "CompanyAddresses", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "TransactionNatures", Key = "TransactionNatureID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "TransactionNatureTaxCfops", Key = "TransactionNatureTaxCfopID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "TransactionNatureTaxCfopItems", Key = "TransactionNatureTaxCfopItemID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "TaxCalculations", Key = "TaxCalcID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "Users", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "Sellers", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "Deliveryman", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "ItemCategories", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "ItemCategoryNotes", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "DeliveryAppsMinimalItem", Key = "DeliveryAppsItemID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "ButtonGroups", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "BarTabs", Key = "ID", Indexes = new List<ObjectStoreIndex>() });

            tables.ObjectStores.Add(new ObjectStore { Name = "OperationTypes", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "PaymentTypes", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "DeliveryTypes", Key = "DeliveryTypeID", Indexes = new List<ObjectStoreIndex>() });

            tables.ObjectStores.Add(new ObjectStore { Name = "Transactions", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "Movements", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "TaxesNCM", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            // Keyed by the NCM property rather than an ID, so the store holds at most one record
            // per NCM value; a second record with the same NCM replaces the first on put and is
            // rejected on add.
            tables.ObjectStores.Add(new ObjectStore { Name = "TaxesIBPT", Key = "NCM", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "CESTCodes", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "DeliveryConsumptions", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "BarTabChangeReason", Key = "ID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "Promotions", Key = "PromotionID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "Categories", Key = "CategoryID", Indexes = new List<ObjectStoreIndex>() });
            tables.ObjectStores.Add(new ObjectStore { Name = "SubCategories", Key = "SubcategoryID", Indexes = new List<ObjectStoreIndex>() });

            // UniqueObjectStoreIndex marks an index as unique, so an IndexedDB write fails when
            // another item already has the same Barcode or InternalCode; records without the
            // indexed property are left out of the index and are not checked.
            tables.ObjectStores.Add(new ObjectStore { Name = "Items", Key = "ID", Indexes = new List<ObjectStoreIndex>()
                {
                    new ObjectStoreIndex(){ Name = "Barcode", Keys = new string[] { "Barcode" }, Parameters = new UniqueObjectStoreIndex() },
                    new ObjectStoreIndex(){ Name = "InternalCode", Keys = new string[] { "InternalCode" }, Parameters = new UniqueObjectStoreIndex() }
                }
            });

            // These two indexes carry no parameters and so allow many operations per date or type.
            // Lookups go by index name, which for the second is OperationType while the stored
            // property is OperationTypeID.
            tables.ObjectStores.Add(new ObjectStore
            {
                Name = "Operations",
                Key = "ID",
                Indexes = new List<ObjectStoreIndex>()
                { 
                    new ObjectStoreIndex(){ Name = "Date", Keys = new string[] { "Date" }},
                    new ObjectStoreIndex(){ Name = "OperationType", Keys = new string[] { "OperationTypeID" }}
                }
            });

            // Each of the four client indexes is unique on its own property, so two clients with
            // the same CPF, CNPJ, phone or mobile value cannot both be stored.
            tables.ObjectStores.Add(new ObjectStore
            {
                Name = "Clients",
                Key = "ID",
                Indexes = new List<ObjectStoreIndex>()
                {
                    new ObjectStoreIndex(){ Name = "CPF", Keys = new string[] { "CPF" }, Parameters = new UniqueObjectStoreIndex() },
                    new ObjectStoreIndex(){ Name = "CNPJ", Keys = new string[] { "CNPJ" }, Parameters = new UniqueObjectStoreIndex() },
                    new ObjectStoreIndex(){ Name = "Phone", Keys = new string[] { "Phone" }, Parameters = new UniqueObjectStoreIndex() },
                    new ObjectStoreIndex(){ Name = "Mobile", Keys = new string[] { "Mobile" }, Parameters = new UniqueObjectStoreIndex() }
                }
            });

            // Keyed by PosID, so each point-of-sale identifier has one record; its single index
            // sets only a name, leaving Keys and Parameters at their defaults.
            tables.ObjectStores.Add(new ObjectStore
            {
                Name = "CurrentData",
                Key = "PosID",
                Indexes = new List<ObjectStoreIndex>() {
                    new ObjectStoreIndex() { Name = "CurrentSale" }
                }
            });
            return tables;
        }
    }
}
