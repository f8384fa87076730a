namespace RalsaZo.Models.Financial.Cnab
{
    /// <summary>
    /// Pre-defined client document types (DocumentType.DocumentTypeID) that CNAB export maps to an
    /// inscription type. The values are a guess (CPF 1, as in PersonDocumentTypesEnum).
    /// </summary>
    public enum DocumentTypeEnum
    {
        Cpf = 1,
        Cnpj = 2,
        Passport = 3
    }
}
