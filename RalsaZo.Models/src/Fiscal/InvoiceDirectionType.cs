namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// InvoiceCarrier.TripDirectionID; AutonomousCTe writes 1 to 4 as the waterway directions N, S, L and O.
    /// </summary>
    public enum InvoiceDirectionType
    {
        North = 1,
        South = 2,
        East = 3,
        West = 4,
    }
}
