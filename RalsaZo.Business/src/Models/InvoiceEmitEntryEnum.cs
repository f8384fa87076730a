namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Written from its callers (no file of the first commit declares it): the document a record
    /// entered the ERP with. The stored numbers are not in the code.
    /// </summary>
    public enum InvoiceEmitEntryEnum
    {
        NFe
    }
}
