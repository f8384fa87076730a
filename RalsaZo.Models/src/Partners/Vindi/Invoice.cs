/*
 * Holds only an integer id, which is 0 until set.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Invoice
    {
        public int id { get; set; }
    }
}
