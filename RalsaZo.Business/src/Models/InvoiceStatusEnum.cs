namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Written from its callers (no file of the first commit declares it); members in the order
    /// they are used. Send statuses 61 (authorized) and 58 (denied) as InvoiceBusiness.GenerateNFCeFromXml writes
    /// them for cStat 100 and the rest; the other numbers are not in the code.
    /// </summary>
    public enum InvoiceStatusEnum
    {
        Authorized,
        Rejection,
        FiscalizedProduction,
        AUTHORIZED = 61,
        DENIED = 58
    }
}
