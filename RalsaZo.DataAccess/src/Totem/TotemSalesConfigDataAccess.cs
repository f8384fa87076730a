namespace RalsaZo.DataAccess.Totem
{
    /// <summary>
    /// Data access of the totem sales settings; TotemSalesConfigBusiness holds it and calls nothing on it yet.
    /// </summary>
    public class TotemSalesConfigDataAccess
    {
    }
}
