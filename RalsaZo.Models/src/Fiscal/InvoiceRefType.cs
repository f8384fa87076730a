namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// RefInvoiceTypeID (NF, NFe, Others) and, for Others, RefDocumentTypeID (the rest), as AutonomousCTe
    /// reads them: types 1 to 3, documents 1 to 5 for tpDoc 00, 10, 59, 65 and 99.
    /// </summary>
    public enum InvoiceRefType
    {
        NF = 1,
        NFe = 2,
        Others = 3,
        DeclaracaoDeDocumentos = 1,
        DutoviaRodoviaria = 2,
        CupomFiscal = 3,
        NFCe = 4,
        Outros = 5,
    }
}
