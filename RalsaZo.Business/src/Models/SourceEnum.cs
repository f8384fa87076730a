namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Written from its callers (no file of the first commit declares it); members in the order
    /// they are used. GALRATORPARTNER is source 57, the install source whose slips all go through
    /// Galrator (BilletBusiness.IssueBilletList) and that has its own partner mailbox.
    /// </summary>
    public enum SourceEnum
    {
        GALRATORPARTNER = 57
    }
}
