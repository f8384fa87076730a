/*
 * Holds a delivery address in seven snake_case strings, from federal_unit through postal_code,
 * with no parsing or validation.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    public class DeliveryInformation
    {
        public string federal_unit { get; set; }
        public string city { get; set; }
        public string neighborhood { get; set; }
        public string street_name { get; set; }
        public string street_number { get; set; }
        public string complement { get; set; }
        public string postal_code { get; set; }
    }
}
