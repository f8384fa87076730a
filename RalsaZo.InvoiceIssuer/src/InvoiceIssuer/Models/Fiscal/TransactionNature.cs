/*
 * Carries only the name of a transaction nature.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class TransactionNature
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
    }
}
