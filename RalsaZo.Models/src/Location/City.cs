/*
 * City record with IBGE and SIAFI codes, copied state and country names, a long timestamp, and
 * NFS-e settings: provider type, credential requirements, which code kinds are used, and a mask
 * for each.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Location
{
    public class City
    {
        public int CityID { get; set; }
        public string Name { get; set; }
        public int IbgeCode { get; set; }
        public int SiafiCode { get; set; }
        public int StateID { get; set; }
        public string StateName { get; set; }
        public int CountryID { get; set; }
        public string CountryName { get; set; }
        public long TimeStamp { get; set; }
        public int NFSeProviderType { get; set; }
        public bool NFSeRequirePassword { get; set; }
        public bool NFSeRequirePrimaryAuthenticationKey { get; set; }
        public bool UseActivityCode { get; set; }
        public bool UseTaxCode { get; set; }
        public bool UseCnae { get; set; }
        public string ActivityCodeMask { get; set; }
        public string TaxCodeMask { get; set; }
        public string CnaeMask { get; set; }
        /// <summary>
        /// Each CityActivityCode carries a CityIbgeCode of the same int type as IbgeCode here,
        /// which can tie it to this city.
        /// </summary>
        public List<CityActivityCode> ActivityCodes { get; set; }
    }
}
