namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Install sources (InstallAttributes.SourceId) named in code. TelvoTia = 78 follows the
    /// same white-label check in SaleOrderBusiness, which compares SourceId with 78.
    /// </summary>
    public enum ApplicationsEnum
    {
        TelvoTia = 78
    }
}
