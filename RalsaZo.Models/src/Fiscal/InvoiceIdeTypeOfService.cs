namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// CT-e service type (ide/tpServ); 4 is the service tied to multimodal transport.
    /// </summary>
    public enum InvoiceIdeTypeOfService
    {
        MultimodalTransport = 4,
    }
}
