namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    public class PartnerCompanyAddress
    {
    }
}
