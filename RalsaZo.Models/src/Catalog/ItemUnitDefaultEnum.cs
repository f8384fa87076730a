namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// ItemUnitID of the default unit; 1 is "Unidade" (UN), the fallback InvoiceBusiness.ImportNFeFromXml and DataImportBusiness use.
    /// </summary>
    public enum ItemUnitDefaultEnum
    {
        UNIDADE = 1,
    }
}
