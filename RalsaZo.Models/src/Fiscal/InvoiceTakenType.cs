namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Invoice.TakenInvoiceID, the CT-e payer code (toma); the values are guesses (0 company data, 1 consignor,
    /// 3 recipient, 4 others).
    /// </summary>
    public enum InvoiceTakenType
    {
        ByCompany = 0,
        BySender = 1,
        ByRecipient = 3,
        Other = 4,
    }
}
