namespace RalsaZo.Models.Person
{
    /// <summary>
    /// How a document number is written: digits only or with its punctuation (values are a guess).
    /// </summary>
    public enum DocumentFormatType
    {
        Numbers = 1,
    }
}
