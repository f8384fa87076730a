/*
 * Holds one catalog item as text only. Numbers, prices, margins, measures and dates must be turned
 * into strings before they are set, so comparisons or arithmetic belong before filling. The class
 * holds no logic, and an unset property stays null.
 */
namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// Item sheet: every field is a string filling the "[Name]" placeholder of ItemTemplate.html.
    /// </summary>
    public class ItemPrintable
    {
        /// <summary>
        /// Set independently of BarCode below, and nothing here keeps the two in step.
        /// </summary>
        public string BarcodeImage { get; set; }
        public string BarCode { get; set; }
        public string RalsaZoName { get; set; }
        public string Name { get; set; }
        public string BrandName { get; set; }
        public string TypeName { get; set; }
        public string BalanceCode { get; set; }
        public string Model { get; set; }
        public string InternalCode { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        /// <summary>
        /// Stored as text, so a malformed price is not caught here.
        /// </summary>
        public string SaleValueWholesale { get; set; }
        /// <summary>
        /// Paired with SaleValueWholesale, but nothing here checks that they agree.
        /// </summary>
        public string QtdMinWholesale { get; set; }
        public string ItemUnit { get; set; }
        public string Cost { get; set; }
        public string SaleValueRetail { get; set; }
        public string ProfitMarginRetail { get; set; }
        public string ProfitMarginWholesale { get; set; }
        public string Stock { get; set; }
        public string TaxItemTypeName { get; set; }
        public string NcmNcmCode { get; set; }
        public string CstName { get; set; }
        public string CestCestCode { get; set; }
        public string Composite { get; set; }
        public string Fragmentation { get; set; }
        /// <summary>
        /// The property names are the placeholder names, odd spellings included, so renaming one
        /// detaches it from the template.
        /// </summary>
        public string EcommerceName { get; set; }
        public string EcommerceListPrice { get; set; }
        public string EcommerceSaleValue { get; set; }
        public string EcommerceCategory { get; set; }
        public string EcommerceSubcategory { get; set; }
        public string EcommerceHeigth { get; set; }
        public string EcommerceLength { get; set; }
        public string EcommerceWidth { get; set; }
        public string EcommerceGrossWeith { get; set; }
        public string EcommerceDescription { get; set; }
        public string EcommerceWarranty { get; set; }
        public string EcommerceIncludedItens { get; set; }
        public string EcommerceSpecification { get; set; }
        public string Ecommerce { get; set; }
        /// <summary>
        /// The date is text in whatever format the caller chose, because the class applies none.
        /// </summary>
        public string CurrentDate { get; set; }
    }
}
