namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// TaxItemTypeID of an item; 1 is "Mercadoria para revenda", the default InvoiceItem gives.
    /// </summary>
    public enum TaxItemTypeEnum
    {
        MercadoriaRevenda = 1,
    }
}
