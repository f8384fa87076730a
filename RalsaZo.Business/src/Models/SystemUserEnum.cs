namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Users the system itself records as the author of what it does unattended.
    /// </summary>
    public enum SystemUserEnum
    {
        Pos = 1,
        PARTNER_INTEGRATION = 2
    }
}
