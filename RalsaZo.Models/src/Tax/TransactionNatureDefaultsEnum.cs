namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// IDs of the default transaction natures for a sale inside and outside the state (guessed as 1 and 2).
    /// </summary>
    public enum TransactionNatureDefaultsEnum
    {
        Sell = 1,
        SellExc = 2,
    }
}
