/*
 * Plain data holder without logic; unset numbers read zero and the string reads null.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceDisabling
    {
        public long InvoiceNumber { get; set; }
        public string Description { get; set; }
        public int Serie { get; set; }
        public int InvoiceModel { get; set; }
    }
}
