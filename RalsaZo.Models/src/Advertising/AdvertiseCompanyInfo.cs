/*
 * Holds a company's document number, phone and zipcode as strings.
 */
namespace RalsaZo.Models.Advertising
{
    public class AdvertiseCompanyInfo
    {
        public string Cnpj { get; set; }
        public string Phone { get; set; }
        public string Zipcode { get; set; }
    }
}
