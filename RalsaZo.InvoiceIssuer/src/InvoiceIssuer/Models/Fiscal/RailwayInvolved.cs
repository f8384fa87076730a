/*
 * Flat record of a railway party's identification and address. CityIbgeCode is its only nullable
 * field, so a missing city code stays null rather than 0.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class RailwayInvolved
    {
        public int RailwayInvolvedID { get; set; }
        public string CNPJ { get; set; }
        public string InternalCode { get; set; }
        public string IE { get; set; }
        public string OfficialName { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string City { get; set; }
        public int? CityIbgeCode { get; set; }
        public string Zipcode { get; set; }
        public string UF { get; set; }
    }
}
