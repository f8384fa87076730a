namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Answer codes of the invoice issuer, compared with the code it returns. The SEFAZ ones carry
    /// their cStat number; the others, whose numbers the code does not give, come first in the
    /// order they are used.
    /// </summary>
    public enum InvoiceIssuerResponseStatusEnum
    {
        ServiceError,
        ChronologyDisorder,
        UnableToRetrieveNfse,
        AlreadyCanceledNfse,
        Success = 100,
        CancelWithProtocol = 101,
        BatchReceived = 103,
        BatchInProcess = 105,
        Denied = 110,
        SuccessOutOfDeadline = 150,
        CancelOutOfDeadline = 151,
        DuplicatedDocument = 204
    }
}
