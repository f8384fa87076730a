/*
 * Pairs a tax class's integer identifier with its name.
 */
namespace RalsaZo.Models.Tax
{
    public class TaxClass
    {
        public int TaxClassID { get; set; }
        public string Name { get; set; }
    }
}
