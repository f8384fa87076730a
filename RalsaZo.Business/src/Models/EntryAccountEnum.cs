namespace RalsaZo.Models.Financial
{
    /// <summary>
    /// Financial accounts that entries made by the system go to.
    /// </summary>
    public enum EntryAccountEnum
    {
        CAIXA = 1
    }
}
