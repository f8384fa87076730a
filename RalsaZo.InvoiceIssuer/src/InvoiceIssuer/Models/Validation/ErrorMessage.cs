/*
 * Holds one validation error text in a settable message property.
 */
namespace RalsaZo.InvoiceIssuer.Models.Validation
{
    public class ErrorMessage
    {
        public string message { get; set; }
        
        public ErrorMessage(string message)
        {
            this.message = message;
        }
    }
}
