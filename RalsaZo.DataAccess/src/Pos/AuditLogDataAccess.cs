namespace RalsaZo.DataAccess.Pos
{
    /// <summary>
    /// Data access of the POS audit log; AuditLogBusiness holds it and calls nothing on it yet.
    /// </summary>
    public class AuditLogDataAccess
    {
    }
}
