namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Written from its callers (no file of the first commit declares it); members in the order
    /// they are used. The stored numbers are not in the code.
    /// </summary>
    public enum InvoiceSendStatusEnum
    {
        Autorized,
        Cancelled,
        Inutilized,
        InquireCommand,
        Cancel,
        Denied,
        Authorized,
        ReceivedByIssuer,
        DuplicatedDocument,
        ChronologyDisorder,
        UnableToRetrieveNfse,
        AlreadyCanceledNfse,
        Unauthorized,
        SendCommandCancel,
        ReturnMessageErrorCancel,
        SentXMLCorrection,
        ReturnXMLCorrection,
        ReturnMessageErrorCorrection,
        SendCommand,
        ReturnIssuerError
    }
}
