namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// InvoiceCarrier.MeasureTypeID; AutonomousCTe writes 1 to 6 as the CT-e cUnid codes 00 to 05.
    /// </summary>
    public enum MeasureUnitType
    {
        Meters = 1,
        Kilograms = 2,
        Tons = 3,
        Unit = 4,
        Liters = 5,
        MMBTU = 6,
    }
}
