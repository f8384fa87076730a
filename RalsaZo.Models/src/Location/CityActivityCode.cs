/*
 * One activity, tax or CNAE code row for a city given by IBGE code, with its rate, description,
 * legal basis and active flag.
 */
namespace RalsaZo.Models.Location
{
    public class CityActivityCode
    {
        public int CityActivityCodeID { get; set; }
        public int CityIbgeCode { get; set; }
        public string ActivityCode { get; set; }
        public string TaxCode { get; set; }
        public string Cnae { get; set; }
        public decimal Aliquote { get; set; }
        public string Description { get; set; }
        public string LegalBasis { get; set; }
        public bool Active { get; set; }
    }
}
