/*
 * Two-field data holder with no logic: an int key and a string.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceFerry
    {
        public int InvoiceFerryID { get; set; }
        public string FerryIdentification { get; set; }
    }
}
