namespace RalsaZo.DataAccess.Partners.BradescoSeguros
{
    /// <summary>
    /// Data access of the Bradesco Seguros domain tables; BradescoSegurosDominioBusiness holds it and calls nothing on it yet.
    /// </summary>
    public class BradescoSegurosDominioDataAccess
    {
    }
}
