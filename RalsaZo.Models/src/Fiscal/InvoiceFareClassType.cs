namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// InvoiceCarrier.FareClassID; AutonomousCTe writes 1, 2 and 3 as the air fare classes M, G and E.
    /// </summary>
    public enum InvoiceFareClassType
    {
        Medium = 1,
        High = 2,
        Economy = 3,
    }
}
