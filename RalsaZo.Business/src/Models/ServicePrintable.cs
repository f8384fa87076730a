namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// Service sheet: every field is a string filling the "[Name]" placeholder of the service template.
    /// </summary>
    public class ServicePrintable
    {
        public string BarCode { get; set; }
        public string Name { get; set; }
        public string ServiceStatus { get; set; }
        public string Cost { get; set; }
        public string Value { get; set; }
        public string ServiceUnit { get; set; }
        public string CurrentDate { get; set; }
    }
}
