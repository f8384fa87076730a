namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Written from its callers (no file of the first commit declares it): the provider kinds stored
    /// in City.NFSeProviderType. The stored numbers are not in the code; GISS is not 0 so that a
    /// city without a provider never matches it.
    /// </summary>
    public enum NFSeProviderTypeEnum
    {
        GISS = 1
    }
}
