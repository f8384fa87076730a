namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// InvoiceInformationTypeID of an invoice's additional information line: the printed note's
    /// or the electronic invoice's.
    /// </summary>
    public enum InformationType
    {
        InvoiceInformation = 1,
        EInvoiceInformation = 2
    }
}
