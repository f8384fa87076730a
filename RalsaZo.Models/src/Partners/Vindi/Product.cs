/*
 * Holds a single nullable id.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Product
    {
        public int? id { get; set; }
    }
}
