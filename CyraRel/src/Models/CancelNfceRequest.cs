namespace CyraRel.Models
{
    /// <summary>
    /// Wraps the full invoice to cancel as the single request body.
    /// </summary>
    public class CancelNfceRequest
    {
        /// <summary>
        /// Gets or sets the invoice.
        /// </summary>
        /// <value>
        /// The invoice.
        /// </value>
        public RalsaZo.Models.Fiscal.Invoice Invoice { get; set; }
    }
}
