/*
 * Holds what one import validation pass produces: the parsed rows for each importable entity, the
 * lookup lists those rows refer to, the validation messages, the error file references and the
 * outcome counters. The class has no logic. Every list stays null and every counter stays zero
 * until a caller fills it, so readers must expect either one.
 */
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Models.General
{
    public class ImportTableValidate
    {
        public List<RalsaZo.Models.Person.EmployeeXls> Employees { get; set; }
        public int ItemQuantity { get; set; }
        /// <summary>
        /// ProcessId is a plain string, and no format is enforced here.
        /// </summary>
        public string ProcessId { get; set; }
        public List<RalsaZo.Models.Catalog.ServiceXls> Services { get; set; }
        public List<RalsaZo.Models.Person.SupplierXls> Supliers { get; set; }
        public List<ImportValidationMessage> ValidationMessages { get; set; }
        public List<ItemXls> Items { get; set; }
        public List<ClientXls> Clients { get; set; }
        public List<ClientType> ClientTypes { get; set; }
        public List<RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit> ItemUnit { get; set; }
        public List<Brand> Brand { get; set; }
        public List<RalsaZo.Models.Sync.Category> Category { get; set; }
        public List<RalsaZo.Models.Sync.SubCategory> Subcategory { get; set; }
        public List<EcommerceCategory> EcommerceCategory { get; set; }
        public List<EcommerceSubcategory> EcommerceSubcategory { get; set; }
        public List<RalsaZo.Models.Configuration.PosButtonGroup> PosButtonGroup { get; set; }
        public List<RalsaZo.Models.Tax.TaxCalc> TaxCalcList { get; set; }
        public List<RalsaZo.Models.Tax.ExportTaxCalc> TaxCalcListExport { get; set; }
        public List<RalsaZo.Models.Sync.Tag> TagList { get; set; }
        public bool IsColumnTag { get; set; }
        public string ErrorsFile { get; set; }
        public string ErrorsLinkFile { get; set; }
        /// <summary>
        /// ErrorsQuantity and the counts below are independent ints. Nothing here keeps them
        /// consistent with the list sizes or with ItemQuantity.
        /// </summary>
        public int ErrorsQuantity { get; set; }
        public int InsertQuantity { get; set; }
        public int UpdateQuantity { get; set; }
        public int NoChangesQuantity { get; set; }
        public int DeleteQuantity { get; set; }
        /// <summary>
        /// These are per-lookup insert counters, one for each lookup kind, kept apart from
        /// InsertQuantity. Nothing here adds them into it.
        /// </summary>
        public int InsertBrandQuantity { get; set; }
        public int InsertCategoryQuantity { get; set; }
        public int InsertSubcategoryQuantity { get; set; }
        public int InsertEcommerceCategoryQuantity { get; set; }
        public int InsertEcommerceSubcategoryQuantity { get; set; }
        public int InsertItemUnitQuantity { get; set; }
        public int InsertPosButtonGroupQuantity { get; set; }
        public int InsertTaxCalcQuantity { get; set; }
        public int InsertTagQuantity { get; set; }
        public int InsertClientTypeQuantity { get; set; }
        public int InsertCfopItemQuantity { get; set; }
        /// <summary>
        /// ItemsMarketplace is a separate list beside Items, and the two are not linked here.
        /// </summary>
        public List<RalsaZo.Models.Marketplace.MarketplaceItemXls> ItemsMarketplace { get; set; }
    }
}
