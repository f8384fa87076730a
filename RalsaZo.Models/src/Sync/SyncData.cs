/*
 * Groups, in one object, the lists of records exchanged in a synchronization: one typed list per
 * entity kind (companies, clients, items, buttons, bar tabs, operations, taxes, price lists and
 * more), a list of long ids for most of those kinds, and a few scalar values that identify the
 * point of sale and describe the request. The constructor allocates empty lists for most entity
 * collections, so callers can add to them at once, but leaves the printer lists and every id list
 * null until they are assigned. Some entity lists carry the Endpoint attribute, and one of them
 * also sets a Pagination value.
 */
using RalsaZo.Models.Attributes;
using RalsaZo.Models.Pos.Enums;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class SyncData
    {
        /// <summary>
        /// Allocates an empty list for each entity collection except ButtonGroupPrinters,
        /// ButtonItemComboPrinters, ButtonComboItemPrinters, BarTabPrinters and
        /// ConsumptionPrinters. Those five and all the id lists start null, so reading them from a
        /// fresh instance needs a null check. A new entity list added below must also be allocated
        /// here to get the same empty default.
        /// </summary>
        public SyncData()
        {
            Companies = new List<Company>();
            CompanyAddresses = new List<CompanyAddress>();
            TransactionNatures = new List<TransactionNature>();
            TransactionNatureTaxCfops = new List<TransactionNatureTaxCfop>();
            TransactionNatureTaxCfopItems = new List<TransactionNatureTaxCfopItem>();
            TaxCalculations = new List<TaxCalculation>();
            Countries = new List<Country>();
            States = new List<State>();
            Cities = new List<City>();
            Users = new List<User>();
            Clients = new List<Client>();
            ClientAddresses = new List<ClientAddress>();
            Sellers = new List<Seller>();
            DeliverymanList = new List<Deliveryman>();
            BarTabChangeReasonList = new List<BarTabChangeReason>();
            ItemCategories = new List<ItemCategory>();
            ItemCategoryNotes = new List<ItemCategoryNote>();
            CategoriesList = new List<Category>();
            SubCategoriesList = new List<SubCategory>();
            Items = new List<Item>();
            DeliveryAppsMinimalItemList = new List<DeliveryAppsMinimalItem>();
            Tags = new List<Tag>();
            ItemTags = new List<ItemTag>();
            AdditionalItemTags = new List<AdditionalItemTag>();
            CombinedItemTags = new List<CombinedItemTag>();
            ComboItems = new List<ComboItem>();
            CombinedItems = new List<CombinedItem>();
            ComboItemTags = new List<ComboItemTag>();
            ButtonGroups = new List<ButtonGroup>();
            Buttons = new List<Button>();
            ButtonItems = new List<ButtonItem>();
            Grids = new List<Grid>();
            Fragmentations = new List<Fragmentation>();
            Promotions = new List<Promotion>();
            BarTabs = new List<BarTab>();
            ConsumptionItems = new List<ConsumptionItem>();
            Consumptions = new List<Consumption>();
            ConsumptionEvents = new List<ConsumptionEvent>();
            ConsumptionItemEvents = new List<ItemEvent>();
            OperationTypes = new List<OperationType>();
            PaymentTypes = new List<PaymentType>();
            PaymentConditions = new List<PaymentCondition>();
            DeliveryTypes = new List<DeliveryType>();
            Transactions = new List<Transaction>();
            Movements = new List<Movement>();
            Operations = new List<Operation>();
            OperationItems = new List<OperationItem>();
            TaxesNCM = new List<TaxNCM>();
            CESTCodes = new List<CEST>();
            TaxesIBPT = new List<TaxIBPT>();
            PriceLists = new List<PriceList>();
            PriceItemLists = new List<PriceItem>();
            ClientTypes = new List<ClientType>();
        }

        /// <summary>
        /// Endpoint marks only part of the entity lists, and nothing in this class reads the
        /// attribute. Untagged lists such as ClientAddresses, Tags or Promotions are still
        /// allocated by the constructor like the tagged ones.
        /// </summary>
        [Endpoint]
        public List<Company> Companies { get; set; }
        [Endpoint]
        public List<CompanyAddress> CompanyAddresses { get; set; }
        [Endpoint]
        public List<TransactionNature> TransactionNatures { get; set; }
        [Endpoint]
        public List<TransactionNatureTaxCfop> TransactionNatureTaxCfops { get; set; }
        [Endpoint]
        public List<TransactionNatureTaxCfopItem> TransactionNatureTaxCfopItems { get; set; }
        [Endpoint]
        public List<TaxCalculation> TaxCalculations { get; set; }
        [Endpoint]
        public List<Country> Countries { get; set; }
        [Endpoint]
        public List<State> States { get; set; }
        [Endpoint]
        public List<City> Cities { get; set; }
        [Endpoint]
        public List<User> Users { get; set; }
        [Endpoint]
        public List<Client> Clients { get; set; }
        public List<ClientAddress> ClientAddresses { get; set; }
        [Endpoint]
        public List<Seller> Sellers { get; set; }
        [Endpoint]
        public List<Deliveryman> DeliverymanList { get; set; }
        public List<BarTabChangeReason> BarTabChangeReasonList { get; set; }
        [Endpoint]
        public List<ItemCategory> ItemCategories { get; set; }
        [Endpoint]
        public List<ItemCategoryNote> ItemCategoryNotes { get; set; }
        /// <summary>
        /// Items is the only list whose Endpoint sets Pagination, here to 1000; every other tagged
        /// list uses the attribute without arguments.
        /// </summary>
        [Endpoint(Pagination = 1000)]
        public List<Item> Items { get; set; }
        /// <summary>
        /// The item-related lists from here through CombinedItems have no Endpoint attribute; each
        /// is still allocated empty by the constructor.
        /// </summary>
        public List<DeliveryAppsMinimalItem> DeliveryAppsMinimalItemList { get; set; }
        public List<Category> CategoriesList { get; set; }
        public List<SubCategory> SubCategoriesList { get; set; }
        public List<Tag> Tags { get; set; }
        public List<ItemTag> ItemTags { get; set; }
        public List<AdditionalItemTag> AdditionalItemTags { get; set; }
        public List<CombinedItemTag> CombinedItemTags { get; set; }
        public List<ComboItem> ComboItems { get; set; }
        public List<ComboItemTag> ComboItemTags { get; set; }
        public List<CombinedItem> CombinedItems { get; set; }
        [Endpoint]
        public List<ButtonGroup> ButtonGroups { get; set; }
        /// <summary>
        /// The three button printer lists are not allocated by the constructor and stay null on a
        /// new instance; check for null before adding to or enumerating them.
        /// </summary>
        public List<ButtonGroupPrinter> ButtonGroupPrinters { get; set; }
        public List<ButtonItemComboPrinter> ButtonItemComboPrinters { get; set; }
        public List<ButtonComboItemPrinter> ButtonComboItemPrinters { get; set; }
        [Endpoint]
        public List<Button> Buttons { get; set; }
        [Endpoint]
        public List<ButtonItem> ButtonItems { get; set; }
        [Endpoint]
        public List<Grid> Grids { get; set; }
        public List<Fragmentation> Fragmentations { get; set; }
        [Endpoint]
        public List<BarTab> BarTabs { get; set; }
        /// <summary>
        /// BarTabPrinters is likewise left null by the constructor.
        /// </summary>
        public List<BarTabPrinter> BarTabPrinters { get; set; }
        [Endpoint]
        public List<ConsumptionItem> ConsumptionItems { get; set; }
        [Endpoint]
        public List<Consumption> Consumptions { get; set; }
        public List<ConsumptionEvent> ConsumptionEvents { get; set; }
        /// <summary>
        /// ConsumptionItemEvents holds ItemEvent records, so its element type does not share its
        /// property name; its id list is ConsumptionItemEventsIdsList.
        /// </summary>
        public List<ItemEvent> ConsumptionItemEvents { get; set; }
        [Endpoint]
        public List<OperationType> OperationTypes { get; set; }
        [Endpoint]
        public List<PaymentType> PaymentTypes { get; set; }
        [Endpoint]
        public List<PaymentCondition> PaymentConditions { get; set; }
        public List<DeliveryType> DeliveryTypes { get; set; }
        [Endpoint]
        public List<Transaction> Transactions { get; set; }
        [Endpoint]
        public List<Movement> Movements { get; set; }
        [Endpoint]
        public List<Operation> Operations { get; set; }
        [Endpoint]
        public List<OperationItem> OperationItems { get; set; }
        [Endpoint]
        public List<TaxNCM> TaxesNCM { get; set; }
        [Endpoint]
        public List<CEST> CESTCodes { get; set; }
        [Endpoint]
        public List<TaxIBPT> TaxesIBPT { get; set; }
        /// <summary>
        /// ConsumptionPrinters is also left null, while Promotions next to it starts as an empty
        /// list.
        /// </summary>
        public List<ConsumptionPrinter> ConsumptionPrinters { get; set; }
        public List<Promotion> Promotions { get; set; }
        /// <summary>
        /// Each id list holds long values and is named after an entity list, for example
        /// CompaniesIdsList for Companies, DeliverymanIdsList for DeliverymanList and
        /// FragmentationIdsList for Fragmentations. None is allocated by the constructor, so all
        /// start null. DeliveryAppsMinimalItemList, PriceLists, PriceItemLists and ClientTypes have
        /// no id list in this class.
        /// </summary>
        public List<long> CompaniesIdsList { get; set; }
        public List<long> CompanyAddressesIdsList { get; set; }
        public List<long> TransactionNaturesIdsList { get; set; }
        public List<long> TransactionNatureTaxCfopsIdsList { get; set; }
        public List<long> TransactionNatureTaxCfopItemsIdsList { get; set; }
        public List<long> TaxCalculationsIdsList { get; set; }
        public List<long> CountriesIdsList { get; set; }
        public List<long> StatesIdsList { get; set; }
        public List<long> CitiesIdsList { get; set; }
        public List<long> UsersIdsList { get; set; }
        public List<long> ClientsIdsList { get; set; }
        public List<long> ClientAddressesIdsList { get; set; }
        public List<long> SellersIdsList { get; set; }
        public List<long> CategoriesIdsList { get; set; }
        public List<long> SubCategoriesIdsList { get; set; }
        public List<long> DeliverymanIdsList { get; set; }
        public List<long> BarTabChangeReasonListIdsList { get; set; }
        public List<long> ItemCategoriesIdsList { get; set; }
        public List<long> ItemCategoryNotesIdsList { get; set; }
        public List<long> ItemsIdsList { get; set; }
        public List<long> TagsIdsList { get; set; }
        public List<long> ItemTagsIdsList { get; set; }
        public List<long> AdditionalItemTagsIdsList { get; set; }
        public List<long> CombinedItemTagsIdsList { get; set; }
        public List<long> ComboItemsIdsList { get; set; }
        public List<long> CombinedItemsIdsList { get; set; }
        public List<long> ComboItemTagsIdsList { get; set; }
        public List<long> ButtonGroupsIdsList { get; set; }
        public List<long> ButtonGroupPrintersIdsList { get; set; }
        public List<long> ButtonItemComboPrintersIdsList { get; set; }
        public List<long> ButtonComboItemPrintersIdsList { get; set; }
        public List<long> ButtonsIdsList { get; set; }
        public List<long> ButtonItemsIdsList { get; set; }
        public List<long> GridsIdsList { get; set; }
        public List<long> FragmentationIdsList { get; set; }
        public List<long> PromotionsIdsList { get; set; }
        public List<long> BarTabsIdsList { get; set; }
        public List<long> BarTabPrintersIdsList { get; set; }
        public List<long> ConsumptionItemsIdsList { get; set; }
        public List<long> ConsumptionsIdsList { get; set; }
        public List<long> ConsumptionEventsIdsList { get; set; }
        public List<long> ConsumptionItemEventsIdsList { get; set; }
        public List<long> OperationTypesIdsList { get; set; }
        public List<long> PaymentTypesIdsList { get; set; }
        public List<long> PaymentConditionsIdsList { get; set; }
        public List<long> DeliveryTypesIdsList { get; set; }
        public List<long> TransactionsIdsList { get; set; }
        public List<long> MovementsIdsList { get; set; }
        public List<long> OperationsIdsList { get; set; }
        public List<long> OperationItemsIdsList { get; set; }
        public List<long> TaxesNCMIdsList { get; set; }
        public List<long> CESTCodesIdsList { get; set; }
        public List<long> TaxesIBPTIdsList { get; set; }
        public List<long> ConsumptionPrintersIdsList { get; set; }
        /// <summary>
        /// Scalar values sent alongside the lists. The int fields default to 0 and PosKeyControl
        /// defaults to null when they are not assigned.
        /// </summary>
        public int id_pdv { get; set; }
        /// <summary>
        /// If never set, PosTypeID holds (PosTypeEnum)0, the enum's default.
        /// </summary>
        public PosTypeEnum PosTypeID { get; set; }
        public int id_ecf_printer { get; set; }
        public string PosKeyControl { get; set; }
        /// <summary>
        /// RequestSyncContentType and ResponseSyncContentType are plain ints, so nothing here
        /// limits them to a defined set of values.
        /// </summary>
        public int RequestSyncContentType { get; set; }
        public int ResponseSyncContentType { get; set; }
        public int Plataform { get; set; }
        /// <summary>
        /// Being nullable, null distinguishes a request with no server date from one that carries a
        /// date.
        /// </summary>
        public DateTime? RequestServerSyncDate { get; set; }
        /// <summary>
        /// PriceLists, PriceItemLists and ClientTypes are declared after the scalar fields, but
        /// they are tagged with Endpoint and allocated in the constructor like the entity lists
        /// above.
        /// </summary>
        [Endpoint]
        public List<PriceList> PriceLists { get; set; }
        [Endpoint]
        public List<PriceItem> PriceItemLists { get; set; }
        [Endpoint]
        public List<ClientType> ClientTypes { get; set; }
    }
}
