namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Justification code sent with CloseAccount (the partner's code list is not in the repository).
    /// </summary>
    public enum DeleteCloseAccountJustification
    {
        Other
    }
}
