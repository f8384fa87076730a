namespace RalsaZo.InvoiceIssuer.Utility.Validation
{
    /// <summary>
    /// One validation failure message.
    /// </summary>
    public class ValidationMessages
    {
        public string message { get; set; }

        public ValidationMessages(string message)
        {
            this.message = message;
        }
    }
}
