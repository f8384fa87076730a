namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// An access key the invoice references (NF-e NFref/refNFe).
    /// </summary>
    public class InvoiceAccessKeyReference
    {
        public string ReferencedAccessKey { get; set; }
    }
}
