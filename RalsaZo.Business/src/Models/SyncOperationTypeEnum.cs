namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Written from its callers (no file of the first commit declares it); members in the order
    /// they are used. The stored numbers are not in the code.
    /// </summary>
    public enum SyncOperationTypeEnum
    {
        CloseFinancialClose,
        PartnersOperation,
        OpenFinancialClose,
        Cover,
        Bleeding,
        Supply,
        Tef
    }
}
