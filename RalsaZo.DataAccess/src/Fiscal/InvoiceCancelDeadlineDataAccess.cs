namespace RalsaZo.DataAccess.Fiscal
{
    /// <summary>
    /// Data access of the invoice cancel deadlines; InvoiceCancelEligibilityBusiness holds it and calls nothing on it yet.
    /// </summary>
    public class InvoiceCancelDeadlineDataAccess
    {
    }
}
