namespace RalsaZo.Models.Person
{
    /// <summary>
    /// The document a person is looked up by, passed as the person entity type: CPF is a natural person (1).
    /// </summary>
    public enum PersonDocumentTypesEnum
    {
        CPF = 1,
    }
}
