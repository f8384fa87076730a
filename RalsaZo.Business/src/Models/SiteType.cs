namespace RalsaZo.Models.Enums
{
    /// <summary>
    /// Kind of site an install serves; passed as the source of the API URL.
    /// </summary>
    public enum SiteType
    {
        B2C = 1
    }
}
