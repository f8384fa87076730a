/*
 * A flat spreadsheet row for a service. The unit is plain text rather than an object, and each row
 * carries an Error text.
 */
namespace RalsaZo.Models.Catalog
{
    public class ServiceXls
    {
        public string Barcode { get; set; }
        public string Name { get; set; }
        public string ItemUnit { get; set; }
        public decimal Cost { get; set; }
        public decimal Value { get; set; }
        public bool Active { get; set; }
        public string Error { get; set; }
    }
}
