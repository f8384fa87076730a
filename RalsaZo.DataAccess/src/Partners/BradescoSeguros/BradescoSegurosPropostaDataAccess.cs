namespace RalsaZo.DataAccess.Partners.BradescoSeguros
{
    /// <summary>
    /// Data access of the Bradesco Seguros proposals; the proposal and policy businesses hold it and call nothing on it yet.
    /// </summary>
    public class BradescoSegurosPropostaDataAccess
    {
    }
}
