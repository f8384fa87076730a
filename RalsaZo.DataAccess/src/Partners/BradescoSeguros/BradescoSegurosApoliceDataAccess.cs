namespace RalsaZo.DataAccess.Partners.BradescoSeguros
{
    /// <summary>
    /// Data access of the Bradesco Seguros policies; BradescoSegurosApoliceBusiness holds it and calls nothing on it yet.
    /// </summary>
    public class BradescoSegurosApoliceDataAccess
    {
    }
}
