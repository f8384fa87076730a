namespace RalsaZo.Models.Person
{
    /// <summary>
    /// AddressTypeID of a PersonInvoiceAddress; Main is 1, the type InvoiceBusiness.DataRowToInvoice/.CteXlsImport give an invoice person's address.
    /// </summary>
    public enum PersonInvoiceAddressTypeEnum
    {
        Main = 1,
    }
}
