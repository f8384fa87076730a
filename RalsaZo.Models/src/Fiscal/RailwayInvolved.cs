/*
 * Describes a railway party on an invoice: CNPJ, internal code, IE, official name and address.
 */
#region Usings


#endregion

namespace RalsaZo.Models.Fiscal
{
    public class RailwayInvolved
    {
        #region Properties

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

        /// <summary>
        /// CityIbgeCode is nullable, so a party can have a city name without a code.
        /// </summary>
        public int? CityIbgeCode { get; set; }

        public string Zipcode { get; set; }

        public string UF { get; set; }
        #endregion
    }
}
