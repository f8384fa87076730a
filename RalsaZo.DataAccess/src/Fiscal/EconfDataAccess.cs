namespace RalsaZo.DataAccess.Fiscal
{
    /// <summary>
    /// Data access of the econf fiscal work; EconfBusiness holds it and calls nothing on it yet.
    /// </summary>
    public class EconfDataAccess
    {
    }
}
