using RalsaZo.Interfaces.Fiscal;

namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface do item do recibo.
    /// </summary>
    public interface IInvoiceItem
    {
        string Name { get; }//Nome do item
        string BarCode { get; }//Código de barras do item
        /// <summary>
        /// The only settable member, so the unit can be adjusted after loading.
        /// </summary>
        string ItemUnitCode { get; set; }//Unidade do item
        /// <summary>
        /// The item line amount is Amount times Value, before Discount. For example, 3 × 2.50 =
        /// 7.50.
        /// </summary>
        double Amount { get; }//Quantidade do item na nota
        double Value { get; }//Valor de 1 unidade do item
        double Discount { get; }//Valor a ser descontado do item
        /// <summary>
        /// These are null when the item carries no share of the matching invoice-level value.
        /// </summary>
        double? Shipping { get; }//Valor do frete do item
        double? GeneralTaxes { get; }//Valor de outras taxas
        double? Insurance { get; }//Valor do seguro do item
        int NcmID { get; }//ID Ncm do item
        string NcmCode { get; }//Código Ncm do item
        string TaxCfopCode { get; }//Cfop do item
        int? CstDigit { get; }//Dígito CST do item
        /// <summary>
        /// A nullable int used as a flag, not a bool.
        /// </summary>
        int? IsService { get; }//Se o item é um serviço ou não
        int NcmExCode { get; }//Código NCM EX do item
        string CestCode { get; }//Código CEST do item
        string PurchaseOrderNumber { get; }//Número da ordem de compra do item
        int? PurchaseOrderItemNumber { get; }//Número do item dentro da ordem de compra
        string InternalCode { get; }//Código interno do item
        /// <summary>
        /// The barcode exists both as BarCode and as GTIN.
        /// </summary>
        string GTIN { get; }//Código do item no GTIN (Código de Barras)
    }
}
