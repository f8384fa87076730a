/*
 * Simple alert payload holding a code and a message, both strings.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class ResponseAlert
    {
        public string code { get; set; }
        public string message { get; set; }
    }
}
