namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// CloseAccountInformationStatus of the close-account webhook (1 pending, 2 done, 3 not done).
    /// </summary>
    public enum CloseAccountInformationStatus
    {
        Closed = 2
    }
}
