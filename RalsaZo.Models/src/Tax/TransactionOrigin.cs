namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Values of TransactionNature.Origin, an int.
    /// </summary>
    public static class TransactionOrigin
    {
        public const int Not_Specified = 0;
    }
}
