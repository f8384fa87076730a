/*
 * Rate row for a city within a consumption tax matrix. It holds the base rate, substitution and
 * deferral values and the tribute type, plus the City object alongside its CityID.
 */
using RalsaZo.Models.Location;

namespace RalsaZo.Models.Tax
{
    public class Aliquote
    {
        public int AliquoteID { get; set; }
        public int CityID { get; set; }
        public decimal AliquoteValue { get; set; }
        public decimal AliquoteSubstitution { get; set; }
        public decimal AliquoteDeferral { get; set; }
        public int TaxMatrixConsumptionID { get; set; }
        public EnumTaxTribute TaxTributeID { get; set; }
        public City City { get; set; }
    }
}
