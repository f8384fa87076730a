namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Transaction natures the code names; "not yet classified" is the NFC-e default (value guessed as 0, no nature).
    /// </summary>
    public enum TransactionNatureEnum
    {
        AindaNaoClassificado = 0,
    }
}
